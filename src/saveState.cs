/*
 * Saves and replays per-slide states for a set of scene objects driven by PlayMaker. Each entry in
 * the global listTexture array is one slide and gets a statePara slot. Registered stateSaveAndLoad
 * components save or load their own state for a slide index one at a time, and each is waited on
 * through its isDone flag. The progressing flag is true while a save or load runs, and recording
 * chains loads, play events and timed waits to play every slide in order.
 */
using System.Collections;
using System.Collections.Generic;
using HutongGames.PlayMaker;
using UnityEngine;

/// <summary>
/// Holds one objParams per registered object for a single slide.
/// </summary>
public class statePara
{
    public objParams[] objP;
    public statePara() { }
}

/// <summary>
/// Transform snapshot of an object and its sub-object, plus a size delta.
/// </summary>
public class objParams
{
    public Vector3 pos, sca, subPos, subSca;
    public Vector2 deltaSize;

    public Quaternion rot, subRot;

    public objParams() { }
}

public class saveState : MonoBehaviour
{
    public PlayMakerFSM behavior;
    /// <summary>
    /// Objects that take part in save and load, kept in the order they were registered.
    /// </summary>
    public List<stateSaveAndLoad> saveList;

    /// <summary>
    /// One entry per slide, sized from listTexture at Start.
    /// </summary>
    public statePara[] listState;

    public Texture[] listTexture;
    public objParams tempParam;
    /// <summary>
    /// True while a save, load or recording step runs; the coroutines below poll it.
    /// </summary>
    public bool progressing = false;

    public bool savePos, saveRot, saveSca, saveOpa;
    bool[] stoped;

    void Start()
    {
        saveList = new List<stateSaveAndLoad>();
        progressing = false;

        if (!behavior)
        {
            behavior = GetComponent<PlayMakerFSM>();
        }

        // Each value is cast with as, so any entry that is not a Texture becomes null.
        listTexture = new Texture[FsmVariables.GlobalVariables.GetFsmArray("listTexture").Length];

        for (int i = 0; i < FsmVariables.GlobalVariables.GetFsmArray("listTexture").Length; i++)
        {
            listTexture[i] = FsmVariables.GlobalVariables.GetFsmArray("listTexture").Values[i] as Texture;
        }

        Debug.Log(listTexture.Length);
        listState = new statePara[listTexture.Length];
    }

    public void addStateObj(GameObject go)
    {
        StartCoroutine(added(go));
    }

    public IEnumerator added(GameObject go)
    {
        // Yielding the object waits one frame before the component is fetched and added.
        yield return go;
        saveList.Add(go.GetComponent<stateSaveAndLoad>());
        Debug.Log(go.name);
    }

    public void saveAtStart()
    {
        StartCoroutine(saveDo());
    }

    IEnumerator saveDo()
    {
        progressing = true;
        yield return behavior.FsmVariables.GetFsmArray("listGameobject");
        Debug.Log(behavior.FsmVariables.GetFsmArray("listGameobject").Length);
        Debug.Log(saveList.Count);

        int i = 0;

        foreach (Texture slideTexture in listTexture)
        {
            Debug.Log(i + " " + listState.Length);
            // Each slide gets a new statePara with one slot per registered object before its
            // objects save.
            listState[i] = new statePara();
            listState[i].objP = new objParams[saveList.Count];

            foreach (stateSaveAndLoad stateObj in saveList)
            {
                yield return stateObj;

                // Objects save strictly one after another, because the next one starts only when
                // this one's isDone is true.
                StartCoroutine(stateObj.saveStateNow(i));
                yield return new WaitUntil(() => (true == stateObj.isDone));
                Debug.Log("saved " + stateObj.name);
            }

            i++;
        }

        progressing = false;
    }

    public void saveAtIndex(int index)
    {
        progressing = true;

        // An index equal to listState.Length or below zero is rejected and progressing is cleared,
        // so anything polling the flag does not hang.
        if (index == listState.Length || index < 0)
        {
            progressing = false;
            return;
        }

        StartCoroutine(savenow(index));
    }

    IEnumerator savenow(int index)
    {
        foreach (stateSaveAndLoad stateObj in saveList)
        {
            StartCoroutine(stateObj.saveStateNow(index));
            yield return new WaitUntil(() => (true == stateObj.isDone));
        }
        progressing = false;
    }

    public void doLoad(int index)
    {
        progressing = true;

        if (index == listState.Length || index < 0)
        {
            progressing = false;
            return;
        }

        StartCoroutine(loadnow(index));
    }

    IEnumerator loadnow(int index)
    {
        foreach (stateSaveAndLoad stateObj in saveList)
        {
            StartCoroutine(stateObj.loadStateNow(index));
            yield return new WaitUntil(() => (true == stateObj.isDone));
        }
        progressing = false;

    }

    public void recordNow()
    {
        StartCoroutine(recording());
    }

    IEnumerator recording()
    {
        // The global fullTime value sets how many seconds each slide plays.
        float myTime = FsmVariables.GlobalVariables.GetFsmFloat("fullTime").Value;
        yield return myTime;
        
        Debug.Log(listTexture.Length + " " + myTime);

        // Objects with isCap set are started once before the first slide; the others are started
        // from the second slide on.
        foreach (stateSaveAndLoad stateObj in saveList)
        {
            if (stateObj.gameObject.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isCap").Value)
            {
                stateObj.gameObject.GetComponent<PlayMakerFSM>().SendEvent("play");
            }
        }

        for (int i = 0; i < listTexture.Length; i++)
        {
            Debug.Log("Start playing at " + i);

            // Setting progressing before doLoad makes the wait below hold until loadnow finishes.
            progressing = true;
            doLoad(i);
            yield return new WaitUntil(()=>progressing==false);

            if (i > 0)
            {
                foreach (stateSaveAndLoad stateObj in saveList)
                {
                    if (!stateObj.gameObject.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isCap").Value)
                    {
                        stateObj.gameObject.GetComponent<PlayMakerFSM>().SendEvent("play");
                    }
                }
            }

            yield return new WaitForSeconds(myTime);
            // After the slide's play time, nextState goes to this object's own FSM.
            behavior.SendEvent("nextState");
            
            Debug.Log("Stop playing at " + i);

            yield return new WaitForEndOfFrame();
            yield return new WaitUntil(()=>progressing==false);
        }

        // After the last slide, the main camera's AudioSource is stopped, so the camera needs one.
        Camera.main.GetComponent<AudioSource>().Stop(); 
        yield return new WaitForEndOfFrame();
    }

    void Update()
    {
    }
}
