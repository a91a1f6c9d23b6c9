using UnityEngine;

public class stopall : MonoBehaviour {

    // Use this for initialization
    void Start() {

    }

    /// <summary>
    /// Stops only coroutines started on this component.
    /// </summary>
    public void stopNow() {
        this.StopAllCoroutines();
    }

    // Update is called once per frame
    void Update() {

    }
}
