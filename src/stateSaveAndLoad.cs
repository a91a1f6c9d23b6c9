/*
 * Records and restores transform snapshots of this object and of one nested descendant in numbered
 * slots. Six parallel lists hold world position, rotation and local scale, three for the object
 * and three for the descendant. The descendant is reached by taking the first child three times.
 * saveStateNow writes one slot at once, while loadStateNow applies a slot over several frames,
 * copies the restored position into a PlayMaker FSM vector and, while the FSM's isPlaying flag is
 * set, sends it the event "y". Both coroutines clear isDone on entry and set it at the end, so
 * callers can poll it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class stateSaveAndLoad : MonoBehaviour {

    /// <summary>
    /// The lists share one index per snapshot. The sub lists belong to the descendant.
    /// </summary>
    public List<Vector3> pos, sca, subPos, subSca;
    public List<Quaternion> rot, subRot;
    public bool isDone;

    // Use this for initialization
    void Start() {
        // Start replaces any contents set in the inspector, so saves and loads must come after
        // Start has run.
        pos = new List<Vector3>();
        sca = new List<Vector3>();
        subPos = new List<Vector3>();
        subSca = new List<Vector3>();
        rot = new List<Quaternion>();
        subRot = new List<Quaternion>();
    }

    /// <summary>
    /// A slot below Count is overwritten. A higher index first fills the slots up to it with the
    /// same values, so the state lands at position indexSave.
    /// </summary>
    public IEnumerator saveStateNow(int indexSave) {
        Debug.Log(indexSave);
        isDone = false;
        // With Count 2 and indexSave 4, three copies are added, so slots 2, 3 and 4 all hold the
        // current position.
        if (pos.Count > indexSave) {
            pos[indexSave] = this.transform.position;
        }
        else {
            while (pos.Count <= indexSave) {
                pos.Add(this.transform.position);
            }
        }

        if (rot.Count > indexSave) {
            rot[indexSave] = this.transform.rotation;
        }
        else {
            while (rot.Count <= indexSave) {
                rot.Add(this.transform.rotation);
            }
        }

        if (sca.Count > indexSave) {
            sca[indexSave] = this.transform.localScale;
        }
        else {
            while (sca.Count <= indexSave) {
                sca.Add(this.transform.localScale);
            }
        }
        // GetChild(0) throws when a level has no child, so the hierarchy must nest at least three
        // levels deep through first children.
        Transform subChild = this.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0);
        if (subPos.Count > indexSave) {
            subPos[indexSave] = subChild.transform.position;
        }
        else {
            while (subPos.Count <= indexSave) {
                subPos.Add(subChild.transform.position);
            }
        }

        if (subRot.Count > indexSave) {
            subRot[indexSave] = subChild.transform.rotation;
        }
        else {
            while (subRot.Count <= indexSave) {
                subRot.Add(subChild.transform.rotation);
            }
        }

        if (subSca.Count > indexSave) {
            subSca[indexSave] = subChild.localScale;
        }
        else {
            while (subSca.Count <= indexSave) {
                subSca.Add(subChild.localScale);
            }
        }
        if (this.name == "textMain(Clone)") {
        }
        isDone = true;
        // Nothing before this yield waits, so the whole save finishes inside the StartCoroutine
        // call and isDone is already true when it returns.
        yield return isDone;
    }

    public IEnumerator loadStateNow(int ii) {
        isDone = false;
        Debug.Log("OnLoading at " + ii);
        // Each step waits for the end of a frame, so isDone stays false across several frames
        // while the state is applied.
        yield return new WaitForEndOfFrame();
        if (pos.Count > ii) {
            this.transform.position = pos[ii];
        }
        else {
            // If the slot was never saved, the transform keeps its current value and the list is
            // padded with it, so a later load of this slot returns this state.
            while (pos.Count <= ii) {
                pos.Add(this.transform.position);
            }
        }
        // After the branch above, pos always has an entry at ii, so the FSM gets either the
        // restored position or the current one.
        this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value = pos[ii];

        // Yielding a plain value makes Unity wait one frame before resuming.
        yield return this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value;

        yield return new WaitForEndOfFrame();
        if (rot.Count > ii) {
            this.transform.rotation = rot[ii];
        }
        else {
            while (rot.Count <= ii) {
                rot.Add(this.transform.rotation);
            }
        }
        yield return new WaitForEndOfFrame();
        if (sca.Count > ii) {
            this.transform.localScale = sca[ii];
        }
        else {
            while (sca.Count <= ii) {
                sca.Add(this.transform.localScale);
            }
        }
        yield return new WaitForEndOfFrame();
        Transform subChild = this.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0);
        if (subPos.Count > ii) {
            subChild.transform.position = subPos[ii];
        }
        else {
            while (subPos.Count <= ii) {
                subPos.Add(subChild.transform.position);
            }
        }
        yield return new WaitForEndOfFrame();
        if (subRot.Count > ii) {
            subChild.transform.rotation = subRot[ii];
        }
        else {
            while (subRot.Count <= ii) {
                subRot.Add(subChild.transform.rotation);
            }
        }
        yield return new WaitForEndOfFrame();

        if (subSca.Count > ii) {
            subChild.localScale = subSca[ii];
        }
        else {
            while (subSca.Count <= ii) {
                subSca.Add(subChild.localScale);
            }
        }
        yield return new WaitForEndOfFrame();
        if (this.name == "textMain(Clone)") {
        }
        // The event "y" goes to the FSM only while its isPlaying bool is true.
        var isPlaying = this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isPlaying").Value;
        if (isPlaying) {
            this.GetComponent<PlayMakerFSM>().SendEvent("y");
        }
        isDone = true;
        yield return isDone;
    }


    // Update is called once per frame
    void Update() {

    }
}
