using System.Collections;
using UnityEngine;
namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory("Android Native - Сamera")]
    public class AN_GetImageFromGallery : FsmStateAction
    {
        public FsmTexture LoadedTexture;
        public FsmObject pickedAudio;

        public FsmEvent loaded;
        public FsmEvent failed;

        /// <summary>
        /// Only read in OnEnter, where it picks between the audio picker and the image picker.
        /// </summary>
        public bool isAudio;

        public AN_GetImageFromGallery()
        {
        }

        // Code that runs on entering the state.
        public override void OnEnter()
        {
            if(!isAudio)
            {
                // The returned permission is only logged; Finish is only called from this callback
                // or from the coroutines, so the state stays active until the picker answers.
                NativeGallery.Permission permission = NativeGallery.GetImageFromGallery((path) =>
                {
                    Debug.Log("Image path: " + path);
                    if (path != null)
                    {
                        StartCoroutine(getPic(path));
                    }
                    else
                    {
                        Fsm.Event(failed);
                        Finish();
                    }
                }, "Select your image", "image/*",1920);

                Debug.Log("Permission result: " + permission);
            }
            else
            {
                NativeGallery.Permission permission = NativeGallery.GetAudioFromGallery((path) =>
                {
                    Debug.Log("Audio path: " + path);
                    if (path != null)
                    {
                        StartCoroutine(getAudio(path));
                    }
                    else
                    {
                        Fsm.Event(failed);
                        Finish();
                    }
                }, "Select your audio", "audio/*");

                Debug.Log("Permission result: " + permission);
            }
        }
        /// <summary>
        /// Waits for the request to report done before reading its error or clip.
        /// </summary>
        IEnumerator getAudio(string myPath)
        {
            // Start download.
            WWW www = new WWW("file://" + myPath);
            // wait until loaded
            yield return new WaitUntil(() => www.isDone);
            // A file that can't be read sends failed and stores nothing.
            if (!string.IsNullOrEmpty(www.error))
            {
                Fsm.Event(failed);
            }
            else
            {
                pickedAudio.Value = www.GetAudioClip();
                Fsm.Event(loaded);
            }
            Finish();
        }
        IEnumerator getPic(string myPath)
        {
            // Start download.
            WWW www = new WWW("file://" + myPath);
            // wait until loaded
            yield return new WaitUntil(() => www.isDone);
            if (!string.IsNullOrEmpty(www.error))
            {
                Fsm.Event(failed);
            }
            else
            {
                LoadedTexture.Value = www.texture;
                Fsm.Event(loaded);
            }
            // The texture was already read above, so the request can be disposed here.
            www.Dispose();
            Finish();
        }
    }
}
