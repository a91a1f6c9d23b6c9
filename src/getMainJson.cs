/*
 * Downloads JSON from the given URL, stores its "assets" field in the PlayMaker global string
 * mainJs, logs a Firebase Analytics event named by the global logFB, then loads build scene 1; a
 * download error is only logged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using SimpleJSON;
using HutongGames.PlayMaker;
using Firebase.Analytics;
using UnityEngine.SceneManagement;


public class getMainJson : MonoBehaviour
{

    // Use this for initialization
    void Start()
    {

    }

    public void getMainNow(string urlInput)
    {
        StartCoroutine(mainNow(urlInput));
    }

    IEnumerator mainNow(string url)
    {
        // Yielding a plain object waits one frame before the download starts.
        yield return url;
        WWW www = new WWW(url);
        yield return www;

        if (!string.IsNullOrEmpty(www.error))
        {
            Debug.Log(www.error);
        }
        else
        {
            JSONNode allContent = JSON.Parse(www.text);
            yield return allContent;
            string storeGameJson = allContent["assets"];
            yield return storeGameJson;
            FsmVariables.GlobalVariables.GetFsmString("mainJs").Value = storeGameJson;

            FirebaseAnalytics.LogEvent(FsmVariables.GlobalVariables.GetFsmString("logFB").Value);

            SceneManager.LoadScene(1, LoadSceneMode.Single);


        }


    }

    // Update is called once per frame
    void Update()
    {


    }

}
