/*
 * Builds a template record from local files and uploads it. Start loads a layer form into jSub.
 * saveJsonnow runs getAndsave, which fills a sample record with metadata, the chosen category and
 * the raw asset text, then hands off to resetCam. resetCam sends the thumbnail to the shrink
 * endpoint, stores the returned url as previewImg, writes the record to pathTempJson, and posts
 * that file with signed headers to urlUpload. The record field carries data between the two
 * coroutines, and progressObj stays visible from the start of getAndsave until the upload ends.
 */
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;



using SimpleFileBrowser;

using System;
using UnityEngine.Networking;

using System.Text;
using System.Security.Cryptography;


public class saveJson : MonoBehaviour
{
    public string urlUpload;
    public string urlShrink = "https://api.tinify.com/shrink";
    public string pathTempJson = "F:/Ralvavik@Project/contentVideoMaker/Ref/introTemplates/002_output/temp.json";
    Texture2D thumbPreview;
    /// <summary>
    /// Fraction of the thumbnail upload sent so far, from 0 to 1, sampled each frame by
    /// getProgress.
    /// </summary>
    public float progressing = 0;
    public Dropdown categories;
    /// <summary>
    /// resetCam picks one key at random for each upload, so this array needs at least one entry.
    /// </summary>
    public string[] apiKeyTiny;
    public GameObject progressObj;
    private JSONNode record;
    public Camera cam;
    public string inputJsonRaw, thumbUrl;
    /// <summary>
    /// Layer form read from imgOneForm.json at Start; it stays null until that request finishes.
    /// </summary>
    private JSONNode jSub;

    string typeStyle;
   

    void Start()
    {
        progressObj.SetActive(false);

        if (!cam)
        {
            cam = Camera.main;
        }

        StartCoroutine(getTempJson());
    }

    /// <summary>
    /// Returns the MD5 of the UTF-8 bytes as lowercase hex, always 32 characters, because 16 bytes
    /// give two digits each.
    /// </summary>
    public string Md5Sum(string strToEncrypt)
    {
        UTF8Encoding ue = new UTF8Encoding();
        byte[] bytes = ue.GetBytes(strToEncrypt);

        MD5CryptoServiceProvider md5 = new MD5CryptoServiceProvider();
        byte[] hashBytes = md5.ComputeHash(bytes);

        // Convert the hash bytes to a string (base 16)
        string hashString = "";
        for (int i = 0; i < hashBytes.Length; i++)
        {
            // Each byte is padded to two digits, so 0x0A becomes "0a" rather than "a".
            hashString += System.Convert.ToString(hashBytes[i], 16).PadLeft(2, '0');
        }

        return hashString.PadLeft(32, '0');
    }


    IEnumerator getTempJson()
    {
        WWW www = new WWW(Application.streamingAssetsPath + "/imgOneForm.json");
        yield return www;
        jSub = JSON.Parse(www.text);
        yield return jSub;
    }

    /// <summary>
    /// Clears the layer type, marks the form not editable, and zeroes every transform and animation
    /// value on jSub and its child; getTempJson must have loaded jSub first.
    /// </summary>
    void resetJsub()
    {
        jSub["layerType"] = string.Empty;
        jSub["editAble"] = "false";


        jSub["transform"]["x"] = 0;
        jSub["transform"]["y"] = 0;
        jSub["transform"]["width"] = 0;
        jSub["transform"]["height"] = 0;

        jSub["transform"]["rotate"] = 0;
        jSub["transform"]["top"] = 0;
        jSub["transform"]["bottom"] = 0;
        jSub["transform"]["left"] = 0;
        jSub["transform"]["right"] = 0;

        jSub["animation"]["pos"] = 0;
        jSub["animation"]["rot"] = 0;
        jSub["animation"]["sca"] = 0;
        jSub["animation"]["opa"] = 0;

        jSub["child"]["animation"]["pos"] = 0;
        jSub["child"]["animation"]["rot"] = 0;
        jSub["child"]["animation"]["sca"] = 0;
        jSub["child"]["animation"]["opa"] = 0;

        jSub["child"]["transform"]["x"] = 0;
        jSub["child"]["transform"]["y"] = 0;
        jSub["child"]["transform"]["scale"] = 0;
        jSub["child"]["transform"]["rotate"] = 0;
    }

    public void saveJsonnow()
    {
        StartCoroutine(getAndsave());
    }

    public string ToRGBHex(Color c)
    {
        // Alpha is dropped, so Color(1, 0.5, 0) gives "#FF7F00".
        return string.Format("#{0:X2}{1:X2}{2:X2}", ToByte(c.r), ToByte(c.g), ToByte(c.b));
    }

    byte ToByte(float f)
    {
        // Clamping keeps out-of-range channels at 0 or 255, and the cast truncates, so 0.5 becomes
        // 127.
        f = Mathf.Clamp01(f);
        return (byte)(f * 255);
    }

    IEnumerator getAndsave()
    {
        progressObj.SetActive(true);

        WWW www = new WWW(Application.streamingAssetsPath + "/sample.json");
        yield return www;
        record = JSON.Parse(www.text);
        yield return record;

        record["templateName"] = "contentVideoMaker";

        record["uploadby"] = SystemInfo.deviceName + " | " + SystemInfo.deviceModel;
        record["publicDate"] = System.DateTime.Today.ToString();

        // Option text is read as "name,id": "Intro,12" gives category "Intro" and ID "12", and
        // text without a comma has no index 1 and throws.
        record["templateCategory"] = categories.options[categories.value].text.Split(',')[0];
        record["templateCategoryID"] = categories.options[categories.value].text.Split(',')[1];

        string asset = System.IO.File.ReadAllText(inputJsonRaw);
        yield return asset;
        // Removing the data-URI prefix leaves bare base64 for the embedded PNG images.
        asset = asset.Replace("data:image/png;base64,", string.Empty);
        yield return asset;

        record["assets"] = asset;
        Debug.Log(record["assets"]);

        yield return new WaitForEndOfFrame();

        // Runs only after record is filled, because resetCam reads and extends it.
        StartCoroutine(resetCam());
    }

    public IEnumerator resetCam()
    {
        // Basic auth uses the user "api" and a random key; integer Random.Range excludes its upper
        // bound, so the index is always in range.
        string _auth = string.Format("{0}:{1}", "api", apiKeyTiny[UnityEngine.Random.Range(0, apiKeyTiny.Length)]);
        string _enc = System.Convert.ToBase64String(Encoding.ASCII.GetBytes(_auth));
        string _cred = string.Format("{0} {1}", "Basic", _enc);

        WWW www = new WWW("file://" + thumbUrl);
        yield return www;
        byte[] thumbBytes = www.bytes;
        yield return thumbBytes;

        // getProgress starts before the request is sent so it can follow the upload from the
        // start.
        UnityWebRequest wThumb = UnityWebRequest.Put(urlShrink, thumbBytes);
        StartCoroutine(getProgress(wThumb));
        wThumb.SetRequestHeader("Authorization", _cred);
        yield return wThumb.Send();

        Debug.Log(wThumb.downloadHandler.text + " " + wThumb.error);
        JSONNode jThumb = JSON.Parse(wThumb.downloadHandler.text);

        string pathThumb = jThumb["output"]["url"];
        Debug.Log(pathThumb);

        record["previewImg"] = pathThumb;

        yield return record;

        // The record is written to disk here and then read back below as the form's file content.
        System.IO.File.WriteAllText(pathTempJson, record.AsObject.ToString());

        string pid = "APP_ID_PLACEHOLDER";
        // This holds the UTC date as ddMMyyyy, so lfcode changes each day.
        string timezone = System.DateTime.UtcNow.ToString("ddMMyyyy");
        string version = "1";
        string salt = "SALT_PLACEHOLDER";
        // lfcode is the MD5 of the id, the version and the date, each followed by the salt.
        string lfcode = Md5Sum(pid + salt + version + salt + timezone + salt);

        Dictionary<string, string> headers = new Dictionary<string, string>();
        headers.Add("appid", pid);
        headers.Add("timezone", timezone);
        headers.Add("sversion", version);
        headers.Add("lfcode", lfcode);

        WWWForm myForm = new WWWForm();
        myForm.AddField("templateName", "contentVideoMaker_" + PlayerPrefs.GetString("username") + System.DateTime.Now.ToString("yyMMddHHmm"));
        myForm.AddField("_jsonfile", System.IO.File.ReadAllText(pathTempJson));

        WWW upload = new WWW(urlUpload, myForm.data, headers);
        // A failed upload is only logged; the progress panel is hidden after a one-second pause
        // either way.
        yield return new WaitUntil(() => upload.isDone);

        if (!string.IsNullOrEmpty(upload.error))
        {
            Debug.Log(upload.error);
        }

        yield return new WaitForSeconds(1);

        if(progressObj){
        progressObj.SetActive(false);
        }

        Debug.Log("saved");
    }

    /// <summary>
    /// Samples uploadProgress once, then starts a new copy of itself the next frame until progress
    /// reaches 1; a null request ends it.
    /// </summary>
    IEnumerator getProgress(UnityWebRequest wf)
    {
        if (wf != null)
        {

            progressing = wf.uploadProgress;

            yield return new WaitForEndOfFrame();

            if (progressing < 1)
            {
                StartCoroutine(getProgress(wf));
            }
        }
    }

    void Update()
    {
    }
}
