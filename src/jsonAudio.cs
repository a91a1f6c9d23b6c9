/*
 * Fetches a JSON track list over HTTP at startup, fills the dropdown with each track's source name
 * minus ".mp3", and plays a track once it is selected. genListAudio fills three lists in step, and
 * changedVal later reads fileName by the dropdown index. getAudio downloads the chosen file as an
 * audio clip and plays it through sourCe, while progress logs how far the download has got.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SimpleJSON;
using UnityEngine.UI;

public class jsonAudio : MonoBehaviour
{
    public Dropdown dropObj;
    private string tempJS;
    /// <summary>
    /// title, author and fileName are filled together, so one index names one track in all three
    /// lists.
    /// </summary>
    public List<string> title;
    public List<string> author;
    public List<string> fileName;
    public AudioSource sourCe;
    /// <summary>
    /// The JSON here must hold a "music" array whose items carry title, artist and source fields.
    /// </summary>
    public string jsonAudioInput = "http://storage.googleapis.com/automotive-media/music.json";

    // Start is called before the first frame update
    void Start()
    {
        // Falls back to a Dropdown on the same GameObject when none was assigned in the inspector.
        if (!dropObj)
        {
            dropObj = GetComponent<Dropdown>();
        }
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
            JSONNode allContent = JSON.Parse(tempJS);
            var music = allContent["music"];
            for (int j = 0; j < music.Count; j++)
            {
                title.Add(music[j]["title"]);
                author.Add(music[j]["artist"]);
                fileName.Add(music[j]["source"].Value.Replace(".mp3",string.Empty));
            }
            Debug.Log(music.Count);
        }
        // Runs even when the request failed, and then adds whatever fileName holds, which is empty
        // on a failed first load.
        dropObj.AddOptions(fileName);
    }

    public void changedVal()
    {
        // The track name is taken one below the dropdown index, so value 3 requests fileName[2]
        // with ".mp3" put back on.
        Debug.Log("http://storage.googleapis.com/automotive-media/" + fileName[dropObj.value - 1] + ".mp3");
        StartCoroutine(getAudio("http://storage.googleapis.com/automotive-media/" + fileName[dropObj.value - 1] + ".mp3"));
    }

    IEnumerator getAudio(string path)
    {
        WWW www = new WWW(path);
        // Started before the yield so that progress logging runs while the download is still in
        // flight.
        StartCoroutine(progress(www));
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
    /// Logs the download fraction at the end of each frame by starting a fresh copy of itself until
    /// progress reaches 1.
    /// </summary>
    IEnumerator progress(WWW www)
    {
        yield return new WaitForEndOfFrame();
        if (www!=null && www.progress< 1)
        {
            Debug.Log(www.progress);
            StartCoroutine(progress(www));
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
