/*
 * Tests for web-facing actions and components: JSON key walking and signed requests in
 * getServiceJustList, fetching the main JSON and loading a scene, the audio catalogue dropdown,
 * template upload in saveJson, and colour-to-hex text. Requests go to the stub server, whose
 * LastHeaders and LastMethod hold the most recent request. Walk fills the five key fields, leaving
 * unused ones empty. Network tests wait with Engine.RunUntil.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using Firebase.Analytics;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class WebJobsTests : SceneTest
{
    static getServiceJustList Walk(string url, bool justJson, string code = "", params string[] keys)
    {
        // Keys beyond those given become empty strings across the five textParse fields.
        FsmString Key(int i) => new FsmString { Value = i < keys.Length ? keys[i] : "" };
        return Enter(new getServiceJustList
        {
            urlVal = new FsmString { Value = url }, codeRoom = new FsmString { Value = code }, justJson = justJson,
            textParse = Key(0), textParse1 = Key(1), textParse2 = Key(2), textParse3 = Key(3), textParse4 = Key(4),
            result = new FsmString(), resultString = new FsmString(), resultArray = new FsmArray(),
        });
    }

    /// <summary>
    /// Lowercase hex MD5 of the UTF-8 text, the form compared with the lfcode header.
    /// </summary>
    static string Md5(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    [Fact]
    public void GetServiceJustListWalksKeysOfGivenJson()
    {
        // With justJson, urlVal is the JSON itself; the walk a → b → c gives "xy" and finishes
        // within OnEnter.
        getServiceJustList action = Walk("{\"a\":{\"b\":{\"c\":\"xy\"}}}", true, "", "a", "b", "c");
        Assert.Equal("xy", action.result.Value);
        Assert.True(action.Finished);

        action = Walk("{\"a\":{\"b\":{\"c\":\"xy\"}}}", true, "", "a", "b", "c");
        action.isUpper = true;
        // Entering again with isUpper set upper-cases the result.
        action.OnEnter();
        Assert.Equal("XY", action.result.Value);
    }

    [Fact]
    public void GetServiceJustListListsMissingKeysAndBadText()
    {
        getServiceJustList list = Walk("{\"a\":[\"one\",2,{\"k\":true}]}", true, "", "a");
        // Each array element keeps its raw JSON text, so the string keeps its quotes. resultString
        // gets the whole array, and result stays null because the last key is not a scalar.
        Assert.Equal(new object[] { "\"one\"", "2", "{\"k\":true}" }, list.resultArray.Values);
        Assert.Equal("[\"one\",2,{\"k\":true}]", list.resultString.Value);
        Assert.Null(list.result.Value);

        // A missing key gives an empty array and still finishes.
        getServiceJustList missing = Walk("{\"a\":{}}", true, "", "a", "nothing");
        Assert.Empty(missing.resultArray.Values);
        Assert.True(missing.Finished);

        // Text that does not parse leaves both results null and still finishes.
        getServiceJustList bad = Walk("not json", true, "", "a");
        Assert.Null(bad.result.Value);
        Assert.Null(bad.resultString.Value);
        Assert.True(bad.Finished);
    }

    [Fact]
    public void GetServiceJustListSignsItsRequest()
    {
        // Without justJson the action fetches urlVal and walks the response.
        getServiceJustList action = Walk(Server.Url + "service/", false, "room1", "a", "b", "list");

        Assert.True(Engine.RunUntil(() => action.Finished, 10));
        Assert.Equal(new object[] { "\"one\"", "2" }, action.resultArray.Values);
        string date = DateTime.UtcNow.ToString("ddMMyyyy");
        Assert.Equal("com.example.tests", Server.LastHeaders["appid"]);
        Assert.Equal("2.0", Server.LastHeaders["sversion"]);
        // The timezone header carries the UTC date as ddMMyyyy.
        Assert.Equal(date, Server.LastHeaders["timezone"]);
        string salt = "$SALT_PLACEHOLDER";
        // lfcode is the MD5 of identifier, version and date, each followed by the salt.
        Assert.Equal(Md5("com.example.tests" + salt + "2.0" + salt + date + salt), Server.LastHeaders["lfcode"]);

        // A non-JSON response still lets the action finish.
        getServiceJustList notJson = Walk(Server.Url, false, "picture.png", "a");
        Assert.True(Engine.RunUntil(() => notJson.Finished, 10));
    }

    [Fact]
    public void GetMainNowKeepsAssetsLogsAndLoadsSceneOne()
    {
        getMainJson main = new GameObject("main").AddComponent<getMainJson>();
        FsmVariables.GlobalVariables.GetFsmString("logFB").Value = "opened";
        StringWriter log = new StringWriter();
        TextWriter console = Console.Out;
        Console.SetOut(log);
        // A 404 is written to the console, mainJs stays unset and no scene loads.
        main.getMainNow(Server.Url + "missing.json");
        // This waits exactly five frames, since the condition is never true.
        Engine.RunUntil(() => false, 5);
        Console.SetOut(console);
        Assert.Contains("404", log.ToString());
        Assert.Null(FsmVariables.GlobalVariables.GetFsmString("mainJs").Value);
        Assert.NotEqual(1, SceneManager.GetActiveScene().buildIndex);

        main.getMainNow(Server.Url + "main.json");

        // On success scene 1 becomes active, mainJs is set, and the logFB text is the last
        // Firebase Analytics event.
        Assert.True(Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 10));
        Assert.Equal("templates-v1", FsmVariables.GlobalVariables.GetFsmString("mainJs").Value);
        Assert.Equal("opened", FirebaseAnalytics.LoggedEvents.Last());
    }

    static (jsonAudio, Dropdown) Catalogue(string url = null)
    {
        GameObject go = new GameObject("music");
        Dropdown dropdown = go.AddComponent<Dropdown>();
        // The first option, "Choose", must stay first, with catalogue entries appended after it.
        dropdown.options.Add(new Dropdown.OptionData("Choose"));
        jsonAudio audio = go.AddComponent<jsonAudio>();
        audio.jsonAudioInput = url ?? audio.jsonAudioInput;
        audio.sourCe = go.AddComponent<AudioSource>();
        // Three frames give the catalogue request time to fill the dropdown.
        Engine.RunUntil(() => false, 3);
        return (audio, dropdown);
    }

    [Fact]
    public void JsonAudioListsTheCatalogueAndPlaysTheChoice()
    {
        (jsonAudio audio, Dropdown dropdown) = Catalogue();
        Assert.Equal(new[] { "Choose", "tone_a", "tone_b" }, dropdown.options.Select(o => o.text));

        // Index 2 selects tone_b; changedVal loads and plays it.
        dropdown.value = 2;
        audio.changedVal();

        Assert.True(Engine.RunUntil(() => audio.sourCe.isPlaying, 10));
        // tone_b is stereo at 44.1 kHz, and its length lies between 0.2 and 0.3 s.
        Assert.Equal(2, audio.sourCe.clip.channels);
        Assert.Equal(44100, audio.sourCe.clip.frequency);
        Assert.InRange(audio.sourCe.clip.length, 0.2f, 0.3f);
    }

    [Fact]
    public void JsonAudioAddsNothingWhenTheCatalogueFails()
    {
        (_, Dropdown dropdown) = Catalogue(Server.Url + "missing.json");

        // When the catalogue fails, nothing is added to the dropdown.
        Assert.Equal(new[] { "Choose" }, dropdown.options.Select(o => o.text));
    }

    [Fact]
    public void SaveJsonUploadsTheTemplate()
    {
        // A timeScale of 100 shortens any waits in the upload sequence.
        Time.timeScale = 100;
        GameObject go = new GameObject("saver");
        Dropdown categories = go.AddComponent<Dropdown>();
        // The option text "Cars,12" splits at the comma into category name and ID.
        categories.options.Add(new Dropdown.OptionData("Cars,12"));
        saveJson save = go.AddComponent<saveJson>();
        save.progressObj = new GameObject("progress");
        save.categories = categories;
        save.apiKeyTiny = new[] { "secret" };
        save.urlUpload = Server.Url + "upload";
        save.urlShrink = Server.Url + "shrink";
        save.pathTempJson = Data("temp.json");
        save.inputJsonRaw = Data("asset.txt");
        save.thumbUrl = Data("picture.png");
        PlayerPrefs.SetString("username", "tester");
        Engine.Step();
        Assert.False(save.progressObj.activeSelf);

        save.saveJsonnow();

        // saveJsonnow shows progressObj immediately; it is hidden again once the sequence ends.
        Assert.True(save.progressObj.activeSelf);
        Assert.True(Engine.RunUntil(() => Server.LastMethod == "PUT", 10));
        // The PUT request uses Basic authentication with "api:" followed by the key.
        Assert.Equal("Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes("api:secret")), Server.LastHeaders["Authorization"]);
        Assert.True(Engine.RunUntil(() => !save.progressObj.activeSelf, 1000));
        Assert.Equal("APP_ID_PLACEHOLDER", Server.LastHeaders["appid"]);
        string salt = "SALT_PLACEHOLDER", date = DateTime.UtcNow.ToString("ddMMyyyy");
        // Here lfcode is built from the app ID and version "1" with the same salt-and-date
        // pattern.
        Assert.Equal(Md5("APP_ID_PLACEHOLDER" + salt + "1" + salt + date + salt), Server.LastHeaders["lfcode"]);
        Assert.Equal(date, Server.LastHeaders["timezone"]);
        Assert.Equal("1", Server.LastHeaders["sversion"]);

        string upload = Directory.GetFiles(Data("uploads"), "contentVideoMaker_tester*.json").Single();
        // The file name is contentVideoMaker_ followed by the username and ten digits.
        Assert.Matches(@"contentVideoMaker_tester\d{10}\.json$", upload);
        JsonElement json = JsonDocument.Parse(File.ReadAllText(upload)).RootElement;
        Assert.Equal("contentVideoMaker", json.GetProperty("templateName").GetString());
        Assert.Equal("Cars", json.GetProperty("templateCategory").GetString());
        Assert.Equal("12", json.GetProperty("templateCategoryID").GetString());
        Assert.Equal(Convert.ToBase64String(File.ReadAllBytes(Data("picture.png"))), json.GetProperty("assets").GetString());
        Assert.NotEmpty(json.GetProperty("uploadby").GetString());
        Assert.NotEmpty(json.GetProperty("publicDate").GetString());
        string preview = json.GetProperty("previewImg").GetString();
        Assert.StartsWith(Server.Url + "output/", preview);
        // previewImg is a stub-server URL under output/, and the file behind it matches
        // picture.png byte for byte.
        Assert.Equal(File.ReadAllBytes(Data("picture.png")), File.ReadAllBytes(Data(preview.Substring(Server.Url.Length))));
    }

    [Fact]
    public void ToRGBHexClampsEachChannel()
    {
        saveJson save = new GameObject("saver").AddComponent<saveJson>();

        // 0.5 gives 7F (127), 1 gives FF and 0 gives 00.
        Assert.Equal("#7FFF00", save.ToRGBHex(new Color(0.5f, 1, 0)));
        // Out-of-range channels clamp, so 2 becomes FF and −1 becomes 00.
        Assert.Equal("#FF0000", save.ToRGBHex(new Color(2, -1, 0)));
    }
}
