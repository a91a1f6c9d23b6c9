/*
 * Copies one rendered camera frame into a new texture on request. captureNow sets a flag, and the
 * next OnRenderImage passes the image through and reads its pixels. It then releases the camera's
 * target texture and sends the FSM the event "f".
 */
using UnityEngine;

public class takePicTex : MonoBehaviour {

	// Use this for initialization
	void Start () {
        capNow = false;
	}

    public float wid, hei;
    bool capNow;
    public Texture _newTex;
    public Texture2D newTex;

    public void captureNow() {
        capNow = true;
    }



    void OnRenderImage(RenderTexture source, RenderTexture destination) {
        Graphics.Blit(source, destination);
        if (capNow) {
            // The flag is cleared first, so each captureNow call yields one capture.
            capNow = false;
            newTex = new Texture2D(source.width, source.height, TextureFormat.RGBA32, false);
            // ReadPixels reads the active render target, which Blit has just set to destination.
            newTex.ReadPixels(new Rect(0, 0, source.width, source.height), 0, 0);
            newTex.Apply();
            _newTex = newTex;
            Debug.Log(_newTex.width + " " + _newTex.height);
            this.GetComponent<Camera>().targetTexture.Release();
            this.GetComponent<PlayMakerFSM>().SendEvent("f");
        }
    }



	// Update is called once per frame
	void Update () {
		
	}
}
