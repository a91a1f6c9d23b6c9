/*
 * Reads keyframed 2D shape data from JSON text, then redraws a UI mesh whenever a PlayMaker global
 * float named "iSlider" changes. readJs must be called first: it fills playList, draws the first
 * shape and starts the slider watcher. The watcher blends between the two keyframes around the
 * slider value. Points are moved into the RectTransform's local space around its pivot, with y
 * flipped. mainComp is a plain holder of fields.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine.Networking;

public class mainComp
{
    public string myParent;
    public string refId;
    public int wid, hei;
    public string fileName;
    public int inPut, outPut;
    public string tranformNode;
}

public class maskControl : MonoBehaviour
{
    /// <summary>
    /// oldList is the shape drawn last, and its length sets how many points each blended shape
    /// gets.
    /// </summary>
    myParam oldVec;
    Vector2[] oldList, resultVec;
    float wid, hei, xOffset, yOffset;
    List<myParam> playList;
    float oldFrame;

    // Use this for initialization
    void Start()
    {
    }

    public void readJs(string myJs)
    {
        StartCoroutine(readJsCr(myJs));
    }

    IEnumerator readJsCr(string myJs)
    {
        // Yielding a plain string waits one frame before the RectTransform size is read.
        yield return myJs;
        wid = GetComponent<RectTransform>().sizeDelta.x;
        hei = GetComponent<RectTransform>().sizeDelta.y;
        // The offsets move the origin to the pivot: width 200, height 100 and pivot (0.5, 0.5)
        // give 100 and 50.
        xOffset = GetComponent<RectTransform>().pivot.x *wid;
        yOffset = GetComponent<RectTransform>().pivot.y *hei;
        JSONNode allContent = JSONNode.Parse(myJs);
        var keys = allContent["pt"]["k"].AsArray;
        playList = new List<myParam>();
        for (int i = 0; i < keys.Count; i++)
        {
            myParam keyframe = new myParam();
            var key = keys[i];
            // A key whose JSON text is longer than 20 characters is read as a full key with its
            // own "s" shape. A shorter key takes the "e" shape of the key before it.
            if(key.ToString().Length > 20)
            {
                // TryParse leaves inDex at 0 when "t" is missing or is not an integer.
                int.TryParse(key["t"].Value, out keyframe.inDex);
                var points = keys[i]["s"].AsArray[0]["v"].AsArray;
                keyframe.myList = new Vector2[points.Count];
                int index = 0;
                foreach (KeyValuePair<string, JSONNode> point in points)
                {
                    // The pair's text "[0, [10,20]]" becomes "0, 10,20", so coords[1] and coords[2]
                    // are x and y.
                    string[] coords = point.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { ',' });
                    // With the offsets above, point (10, 20) becomes (10 - 100, 100 - 20 - 50) =
                    // (-90, 30), turning top-down y into bottom-up y.
                    keyframe.myList[index] = new Vector2(float.Parse(coords[1], CultureInfo.InvariantCulture)-xOffset, hei-float.Parse(coords[2], CultureInfo.InvariantCulture)-yOffset);
                    index++;
                }
            }
            else
            {
                int.TryParse(keys[i]["t"].Value, out keyframe.inDex);
                var points = keys[i - 1]["e"].AsArray[0]["v"].AsArray;
                keyframe.myList = new Vector2[points.Count];
                int index = 0;
                foreach (KeyValuePair<string, JSONNode> point in points)
                {
                    string[] coords = point.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { ',' });
                    keyframe.myList[index] = new Vector2(float.Parse(coords[1], CultureInfo.InvariantCulture) - xOffset, hei - float.Parse(coords[2], CultureInfo.InvariantCulture)- yOffset);
                    index++;
                }
            }
            playList.Add(keyframe);
        }
        // Needs at least one key, since an empty "k" array makes playList[0] throw.
        oldList = playList[0].myList;
        drawPolygon(oldList);
        StartCoroutine(checkSliderNow());
    }

    IEnumerator checkSliderNow()
    {
        // oldFrame starts at 0, so nothing happens until the slider first takes a different value.
        yield return new WaitUntil(() => oldFrame != FsmVariables.GlobalVariables.GetFsmFloat("iSlider").Value);
        oldFrame = FsmVariables.GlobalVariables.GetFsmFloat("iSlider").Value;
        // A slider value of 0 shows the first key, and a value at or past the last key's frame
        // shows the last shape.
        if (oldFrame == 0)
        {
           
            oldList = playList[0].myList;
            drawPolygon(oldList);           
        }
        else if (oldFrame >= playList[playList.Count-1].inDex) {
            oldList = playList[playList.Count - 1].myList;
            drawPolygon(oldList);
        }
        else
        {
            for (int i = 0; i < playList.Count - 1; i++)
            {
                // A slider value exactly on an inner key frame draws that key's shape.
                if (oldFrame >= playList[i].inDex && oldFrame < playList[i + 1].inDex)
                {
                    resultVec = new Vector2[oldList.Length];
                    for (int j = 0; j < oldList.Length; j++)
                    {
                        // inDex values are ints but oldFrame is a float, so the division is
                        // fractional: keys at 0 and 10 with the slider at 4 give 0.4.
                        float lerp = (oldFrame - playList[i].inDex) / (playList[i + 1].inDex - playList[i].inDex);
                        resultVec[j] = Vector2.Lerp(playList[i].myList[j], playList[i + 1].myList[j], lerp);
                    }
                    oldList = resultVec;
                    drawPolygon(oldList);
                }
            }
        }
        // Starts a new copy of itself to wait for the next change, so the watch repeats after
        // every change.
        StartCoroutine(checkSliderNow());
    }


    void drawPolygon(Vector2[] myListV)
    {
        // Any exception here, such as from a missing UIMeshRenderer, is caught and ignored.
        try
        {
            UIMeshRenderer uIMesh = GetComponent<UIMeshRenderer>();
            uIMesh.vertices2D = myListV;
            uIMesh.doDraw();
        }
        catch
        {
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}

/// <summary>
/// One keyframe: the shape's points in local space and the frame number read from "t".
/// </summary>
public class myParam
{
    public Vector2[] myList;
    public int inDex;
}
