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

/// <summary>
/// Builds keyframed mask outlines from animation JSON under "pt"/"k" and redraws the polygon
/// whenever the global PlayMaker float "iSlider" changes.
/// </summary>
public class maskControl : MonoBehaviour
{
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
        // Yielding a string only waits one frame before the RectTransform size is read.
        yield return myJs;
        wid = GetComponent<RectTransform>().sizeDelta.x;
        hei = GetComponent<RectTransform>().sizeDelta.y;
        // Points are made relative to the pivot, and y is flipped. Example: hei 100, pivot y 0.5,
        // so yOffset is 50, and source y 20 becomes 100-20-50 = 30.
        xOffset = GetComponent<RectTransform>().pivot.x *wid;
        yOffset = GetComponent<RectTransform>().pivot.y *hei;
        JSONNode aA = JSONNode.Parse(myJs);
        var xA = aA["pt"]["k"].AsArray;
        playList = new List<myParam>();
        for (int i = 0; i < xA.Count; i++)
        {
            myParam ypH = new myParam();
            var temp = xA[i];
            // Text longer than 20 chars counts as a full key with a start shape "s". Shorter keys
            // reuse the previous key's end shape "e", so the first key must be a full one.
            if(temp.ToString().Length > 20)
            {
                // A missing or non-integer "t" leaves the frame at 0.
                int.TryParse(temp["t"].Value, out ypH.inDex);
                var zzA = xA[i]["s"].AsArray[0]["v"].AsArray;
                ypH.myList = new Vector2[zzA.Count];
                int inDex = 0;
                foreach (KeyValuePair<string, JSONNode> xK in zzA)
                {
                    // The pair's text "[0, [10,20]]" becomes "0, 10,20", so ss[1] and ss[2] are x
                    // and y.
                    string[] ss = xK.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { ',' });
                    ypH.myList[inDex] = new Vector2(float.Parse(ss[1], CultureInfo.InvariantCulture)-xOffset, hei-float.Parse(ss[2], CultureInfo.InvariantCulture)-yOffset);
                    inDex++;
                }
            }
            else
            {
                int.TryParse(xA[i]["t"].Value, out ypH.inDex);
                var pp = xA[i - 1]["e"].AsArray[0]["v"].AsArray;
                ypH.myList = new Vector2[pp.Count];
                int inDex = 0;
                foreach (KeyValuePair<string, JSONNode> xK in pp)
                {
                    string[] ss = xK.ToString().Replace("[", string.Empty).Replace("]", string.Empty).Split(new char[] { ',' });
                    ypH.myList[inDex] = new Vector2(float.Parse(ss[1], CultureInfo.InvariantCulture) - xOffset, hei - float.Parse(ss[2], CultureInfo.InvariantCulture)- yOffset);
                    inDex++;
                }
            }
            playList.Add(ypH);
        }
        oldList = playList[0].myList;
        drawPolygon(oldList);
        StartCoroutine(checkSliderNow());
    }

    IEnumerator checkSliderNow()
    {
        // Waits for the slider to change, then restarts itself below, so each change redraws once.
        yield return new WaitUntil(() => oldFrame != FsmVariables.GlobalVariables.GetFsmFloat("iSlider").Value);
        oldFrame = FsmVariables.GlobalVariables.GetFsmFloat("iSlider").Value;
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
                    for (int ixJ = 0; ixJ < oldList.Length; ixJ++)
                    {
                        // Example: keys at 10 and 30 with slider 15 give (15-10)/20 = 0.25. Both
                        // key shapes need at least oldList.Length points.
                        float lerp = (oldFrame - playList[i].inDex) / (playList[i + 1].inDex - playList[i].inDex);
                        resultVec[ixJ] = Vector2.Lerp(playList[i].myList[ixJ], playList[i + 1].myList[ixJ], lerp);
                    }
                    oldList = resultVec;
                    drawPolygon(oldList);
                }
            }
        }
        StartCoroutine(checkSliderNow());
    }


    /// <summary>
    /// Any exception, including a missing UIMeshRenderer, is swallowed and the mask is not redrawn.
    /// </summary>
    void drawPolygon(Vector2[] myListV)
    {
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
/// One keyframe: frame number inDex and its outline points.
/// </summary>
public class myParam
{
    public Vector2[] myList;
    public int inDex;
}
