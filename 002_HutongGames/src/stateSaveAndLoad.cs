using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Keeps six parallel lists of saved transforms, one entry per undo slot, for this object and for a
/// child three levels down.
/// </summary>
public class stateSaveAndLoad : MonoBehaviour {

    public List<Vector3> pos, sca, subPos, subSca;
    public List<Quaternion> rot, subRot;
    public bool isDone;

    // Use this for initialization
    void Start() {
        pos = new List<Vector3>();
        sca = new List<Vector3>();
        subPos = new List<Vector3>();
        subSca = new List<Vector3>();
        rot = new List<Quaternion>();
        subRot = new List<Quaternion>();
    }

    /// <summary>
    /// A slot at or below Count is overwritten. A higher index is appended at the end, so it lands
    /// at position Count rather than indexSave.
    /// </summary>
    public IEnumerator saveStateNow(int indexSave) {
        Debug.Log(indexSave);
        isDone = false;
        if (pos.Count > indexSave) {
            pos[indexSave] = this.transform.position;
        }
        else {
            pos.Add(this.transform.position);
        }

        if (rot.Count > indexSave) {
            rot[indexSave] = this.transform.rotation;
        }
        else {
            rot.Add(this.transform.rotation);
        }

        if (sca.Count > indexSave) {
            sca[indexSave] = this.transform.localScale;
        }
        else {
            sca.Add(this.transform.localScale);
        }
        // Needs a first child at each of three levels, or GetChild throws.
        Transform rr = this.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0);
        if (subPos.Count > indexSave) {
            subPos[indexSave] = rr.transform.position;
        }
        else {
            subPos.Add(rr.transform.position);
        }

        if (subRot.Count > indexSave) {
            subRot[indexSave] = rr.transform.rotation;
        }
        else {
            subRot.Add(rr.transform.rotation);
        }

        // A zero child scale is not saved, so subSca can hold fewer entries than the other lists.
        if (rr.localScale != Vector3.zero) {
            if (subSca.Count > indexSave) {
                subSca[indexSave] = rr.localScale;
            }
            else {
                subSca.Add(rr.localScale);
            }
        }
        if (this.name == "textMain(Clone)") {
        }
        isDone = true;
        yield return isDone;
    }

    /// <summary>
    /// Restores one slot, one part per frame. isDone stays false until every part and the FSM event
    /// are done.
    /// </summary>
    public IEnumerator loadStateNow(int ii) {
        isDone = false;
        Debug.Log("OnLoading at " + ii);
        yield return new WaitForEndOfFrame();
        if (pos.Count > ii) {
            this.transform.position = pos[ii];
        }
        else {
            pos.Add(this.transform.position);
        }
        // The FSM sees the restored position before rotation and scale are applied.
        this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value = pos[ii];

        yield return this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value;

        yield return new WaitForEndOfFrame();
        if (rot.Count > ii) {
            this.transform.rotation = rot[ii];
        }
        else {
            rot.Add(this.transform.rotation);
        }
        yield return new WaitForEndOfFrame();
        if (sca.Count > ii) {
            this.transform.localScale = sca[ii];
        }
        else {
            sca.Add(this.transform.localScale);
        }
        yield return new WaitForEndOfFrame();
        Transform rr = this.transform.GetChild(0).transform.GetChild(0).transform.GetChild(0);
        if (subPos.Count > ii) {
            rr.transform.position = subPos[ii];
        }
        else {
            subPos.Add(rr.transform.position);
        }
        yield return new WaitForEndOfFrame();
        if (subRot.Count > ii) {
            rr.transform.rotation = subRot[ii];
        }
        else {
            subRot.Add(rr.transform.rotation);
        }
        yield return new WaitForEndOfFrame();

        if (rr.localScale != Vector3.zero) {
            if (subSca.Count > ii) {
                rr.localScale = subSca[ii];
            }
            else {
                subSca.Add(rr.localScale);
            }
            yield return new WaitForEndOfFrame();
        }
        if (this.name == "textMain(Clone)") {
        }
        var isPlaying = this.GetComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isPlaying").Value;
        // The event is sent only while the FSM's isPlaying flag is set.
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
