using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

/// <summary>
/// Fetches the catalogue once at start, fills the dropdown with track file names and streams the
/// chosen track into sourCe.
/// </summary>
public class jsonAudio : MonoBehaviour
{
    public Dropdown dropObj;
    private string tempJS;
    public List<string> title;
    public List<string> author;
    public List<string> fileName;
    public AudioSource sourCe;
    public string jsonAudioInput = "http://storage.googleapis.com/automotive-media/music.json";

    // Start is called before the first frame update
    void Start()
    {
        if (!dropObj)
        {
            dropObj = GetComponent<Dropdown>();
        }
        // The lists are recreated here, so any entries set in the inspector are replaced before
        // the fetch fills them.
        title = new List<string>();
        author = new List<string>();
        fileName = new List<string>();
        StartCoroutine(genListAudio());
    }

    IEnumerator genListAudio()
    {
        WWW www = new WWW(jsonAudioInput);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            tempJS = www.text;
            JSONNode aA = JSON.Parse(tempJS);
            var xA = aA["music"];
            for (int j = 0; j < xA.Count; j++)
            {
                title.Add(xA[j]["title"]);
                author.Add(xA[j]["artist"]);
                // Stored without ".mp3"; changedVal appends it again to rebuild the stream path.
                fileName.Add(xA[j]["source"].Value.Replace(".mp3",string.Empty));
            }
            Debug.Log(xA.Count);
        }
        // This also runs when the request failed, and then adds no options.
        dropObj.AddOptions(fileName);
    }

    public void changedVal()
    {
        Debug.Log("http://storage.googleapis.com/automotive-media/" + fileName[dropObj.value - 1] + ".mp3");
        StartCoroutine(getAdu("http://storage.googleapis.com/automotive-media/" + fileName[dropObj.value - 1] + ".mp3"));
    }

    IEnumerator getAdu(string path)
    {
        WWW www = new WWW(path);
        StartCoroutine(progrss(www));
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            sourCe.clip = www.GetAudioClip();
            sourCe.Play();
        }
        else
        {
            Debug.Log(www.error);
        }
    }

    /// <summary>
    /// Logs download progress once per frame by restarting itself until progress reaches 1.
    /// </summary>
    IEnumerator progrss(WWW ww1)
    {
        yield return new WaitForEndOfFrame();
        if (ww1!=null && ww1.progress< 1)
        {
            Debug.Log(ww1.progress);
            StartCoroutine(progrss(ww1));
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
