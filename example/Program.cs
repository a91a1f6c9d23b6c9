// The host's part, as Unity and PlayMaker play it: sets the player settings, builds each job's
// objects with their inspector fields, enters the actions, calls the UI events, steps frames and
// prints what each job produced. The gallery's two picks, a picture and an MP3, come from standard
// input. The stub server serves a copy of data/ and is the HTTP proxy, so the hosts the code names
// reach it.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using Firebase.Analytics;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Unity.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

using StubServer server = new StubServer(Path.Combine(AppContext.BaseDirectory, "data"));
string data = server.Root;
// The root is a temporary copy of data/. Files written there, such as uploads/ and temp.json, go
// away when the server is disposed at the end of the program.
HttpClient.DefaultProxy = new WebProxy(server.Url);
Application.identifier = "com.example.videomaker";
Application.version = "1.0";
Application.streamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
// Game time runs a hundred times faster than real time, so waits counted in scaled seconds, such
// as the five-second preview, pass quickly.
Time.timeScale = 100;
// The MainCamera tag is what Unity's Camera.main looks for.
GameObject mainCamera = new GameObject("Main Camera") { tag = "MainCamera" };
Camera camera = mainCamera.AddComponent<Camera>();
camera.targetTexture = new RenderTexture(8, 6, 24);
camera.backgroundColor = new Color(0.2f, 0.4f, 0.6f);
mainCamera.AddComponent<AudioSource>();
mainCamera.AddComponent<PlayMakerFSM>();
// The capture component sits on the camera object, so its FSM events are read from the camera's
// PlayMakerFSM at the end.
takePicTex capture = mainCamera.AddComponent<takePicTex>();

// Pick a picture, then an MP3.
AN_GetImageFromGallery picture = Enter(new AN_GetImageFromGallery { LoadedTexture = new FsmTexture(), loaded = new FsmEvent("loaded"), failed = new FsmEvent("failed") });
// Finished turns true only when the action calls Finish, so this waits on the action and not on a
// fixed number of frames.
Engine.RunUntil(() => picture.Finished);
Texture picked = picture.LoadedTexture.Value;
// Unity's bool conversion of the texture gives "none" when nothing was loaded. An empty input line
// reaches the callback as a null path. Last() takes the name of the most recent event the action
// sent.
Say("AN_GetImageFromGallery", "picture " + (picked ? picked.width + "x" + picked.height : "none") + ", event " + picture.Fsm.Events.Last());
// This second pick reads the next line of standard input.
AN_GetImageFromGallery audio = Enter(new AN_GetImageFromGallery { isAudio = true, pickedAudio = new FsmObject(), loaded = new FsmEvent("loaded"), failed = new FsmEvent("failed") });
Engine.RunUntil(() => audio.Finished);
// The as-cast gives null when nothing was picked or the value is not a clip. In that case the clip
// is decoded from tone_b.mp3 in the server's copy of data.
AudioClip clip = audio.pickedAudio.Value as AudioClip ?? new WWW(Path.Combine(data, "automotive-media/tone_b.mp3")).GetAudioClip();
Say("AN_GetImageFromGallery", "audio " + (audio.pickedAudio.Value ? "picked" : "none") + ", event " + audio.Fsm.Events.Last() + "; clip " + clip.samples + " samples, " + clip.channels + " ch, " + clip.frequency + " Hz");

// A swipe from the native side.
ISN_GestureRecognizer.Instance.OnSwipe += direction => Say("ISN_GestureRecognizer", "OnSwipe " + direction);
// Find works because ISN_GestureRecognizer.Instance, on the line above, created an object of that
// name. In ISN_SwipeDirection, value 2 is Up.
GameObject.Find("ISN_GestureRecognizer").SendMessage("OnSwipeAction", "2");

// The clip's waveform.
GameObject wave = new GameObject("waveform");
((RectTransform)wave.transform).sizeDelta = new Vector2(64, 32);
// The 64 by 32 size set just above matches the pixel range counted below.
RawImage waveImage = wave.AddComponent<RawImage>();
getAudio waveform = Enter(new getAudio { myClip = new FsmObject { Value = clip }, previewWaveForm = new FsmGameObject { Value = wave }, totalLengh = new FsmFloat(),
    bgColor = new FsmColor { Value = new Color(0, 0, 0) }, waveFormColor = new FsmColor { Value = new Color(0, 1, 0) } });
Engine.RunUntil(() => waveform.Finished);
Texture2D waveTexture = (Texture2D)waveImage.texture;
// Index i walks the grid row by row: x is i % 64 and y is i / 64, so i = 65 reads pixel (1, 1).
// Only pixels exactly equal to the waveform colour are counted.
int lit = Enumerable.Range(0, 64 * 32).Count(i => waveTexture.GetPixel(i % 64, i / 64) == new Color(0, 1, 0));
Say("getAudio", "texture " + waveTexture.width + "x" + waveTexture.height + " with " + lit + " waveform pixels, length " + waveform.totalLengh.Value + " s");

// The package name.
Say("getPackageName", Enter(new getPackageName { packageName = new FsmString() }).packageName.Value);

// Walk keys in given JSON, then in the signed answer of the service.
getServiceJustList given = Enter(Service("{\"a\":{\"b\":{\"c\":\"xy\"}}}", "", "c", true));
getServiceJustList served = Enter(Service(server.Url + "service/", "room1", "list", false));
Engine.RunUntil(() => served.Finished);
// LastHeaders belongs to the latest request the server answered. The null-conditional yields
// nothing when no request has arrived.
Say("getServiceJustList", "given JSON: " + given.result.Value + "; served list: " + string.Join(" ", served.resultArray.Values) + ", text " + served.resultString.Value + ", lfcode " + server.LastHeaders?["lfcode"]);

// An image file, sides capped at 2.
loadTextureNative native = Enter(new loadTextureNative { path = new FsmString { Value = Path.Combine(data, "picture.png") }, maxSize = new FsmInt { Value = 2 }, outputTexture = new FsmTexture() });
Engine.RunUntil(() => native.Finished);
Say("loadTextureNative", "loaded " + native.outputTexture.Value.width + "x" + native.outputTexture.Value.height);

// Preview from the slider for five (scaled) seconds.
GameObject player = new GameObject("player");
AudioSource source = player.AddComponent<AudioSource>();
source.clip = clip;
Slider slider = player.AddComponent<Slider>();
slider.value = 0.1f;
// The source and the slider sit on the player object that the action is pointed at through
// FsmOwnerDefault. The slider's 0.1 is the position the preview starts from.
playAudioCustom preview = Enter(new playAudioCustom { isSwitch = new FsmBool(), gameObject = new FsmOwnerDefault { GameObject = new FsmGameObject { Value = player } }, startTime = new FsmFloat(), mySlider = slider });
Engine.RunUntil(() => source.isPlaying);
Say("playAudioCustom", "playing from " + preview.startTime.Value + " s");
// The start time is printed once playback begins. The host then waits again until the action calls
// Finish.
Engine.RunUntil(() => preview.Finished);
Say("playAudioCustom", "stopped: " + !source.isPlaying + ", finished: " + preview.Finished);

// An L-shaped mask, hidden and shown again.
GameObject mask = new GameObject("mask");
mask.AddComponent<CanvasRenderer>();
UIMeshRenderer maskRenderer = mask.AddComponent<UIMeshRenderer>();
maskRenderer.Material = new Material();
// The six points go counter-clockwise round an L of area 3: the shoelace sum is 6, which is twice
// the area. Any triangulation of a simple hexagon has n - 2 = 4 triangles.
maskRenderer.vertices2D = new[] { new Vector2(0, 0), new Vector2(2, 0), new Vector2(2, 1), new Vector2(1, 1), new Vector2(1, 2), new Vector2(0, 2) };
// The UVs reuse the vertex positions.
maskRenderer.newUV = maskRenderer.vertices2D;
Engine.Step();
Engine.Step();
Say("UIMeshRenderer", "shown: " + Describe(mask.GetComponent<CanvasRenderer>().mesh));
maskRenderer.setVisiNow(false);
Engine.Step();
Say("UIMeshRenderer", "hidden: " + Describe(mask.GetComponent<CanvasRenderer>().mesh));
maskRenderer.setVisiNow(true);
Engine.Step();

// A polygon primitive.
GameObject polygonObject = new GameObject("polygon");
// The five points go counter-clockwise round a convex pentagon, whose shoelace sum is 42.
polygonObject.AddComponent<UIPolygon>().lala = new[] { new Vector2(0, 0), new Vector2(4, 0), new Vector2(5, 3), new Vector2(2, 5), new Vector2(-1, 3) };
Engine.Step();
Say("UIPolygon", Describe(polygonObject.GetComponent<CanvasRenderer>().mesh));

// The main config.
FsmVariables.GlobalVariables.GetFsmString("logFB").Value = "app_open";
new GameObject("config").AddComponent<getMainJson>().getMainNow(server.Url + "main.json");
Engine.RunUntil(() => SceneManager.GetActiveScene().buildIndex == 1, 100);
Say("getMainJson", "mainJs " + FsmVariables.GlobalVariables.GetFsmString("mainJs").Value + ", event " + FirebaseAnalytics.LoggedEvents.LastOrDefault() + ", scene " + SceneManager.GetActiveScene().buildIndex);

// The music catalogue, then the second track.
GameObject music = new GameObject("music");
Dropdown dropdown = music.AddComponent<Dropdown>();
// Option 0 is a placeholder, so the wait below ends only once the catalogue has added entries.
// Value 2 then selects the second track after that placeholder.
dropdown.options.Add(new Dropdown.OptionData("Choose music"));
jsonAudio catalogue = music.AddComponent<jsonAudio>();
catalogue.sourCe = music.AddComponent<AudioSource>();
Engine.RunUntil(() => dropdown.options.Count > 1, 100);
dropdown.value = 2;
// The host calls the change handler itself after setting the value.
catalogue.changedVal();
Engine.RunUntil(() => catalogue.sourCe.isPlaying, 100);
// When no clip was assigned, the null-conditionals print empty text.
Say("jsonAudio", "options " + string.Join(", ", dropdown.options.Select(o => o.text)) + "; playing " + catalogue.sourCe.clip?.channels + " ch " + catalogue.sourCe.clip?.frequency + " Hz");

// Keyframes at frame 4 of 0..10.
myJobs job = new myJobs { _myFrame = new NativeArray<float>(new[] { 0f, 10f }, Allocator.Temp), _myFloat = new NativeArray<float>(new[] { 0f, 100f }, Allocator.Temp),
    _myVector = new NativeArray<Vector3>(new[] { Vector3.zero, new Vector3(10, 20, 30) }, Allocator.Temp), _myColor = new NativeArray<Color>(new[] { new Color(0, 0, 0), Color.white }, Allocator.Temp), _curFrame = 4 };
// The same job runs three times with the mode flags switched between calls. The colour run has
// _isFloat false and _isColor true. Outputs from the earlier runs stay in their fields until they
// are printed.
job._isFloat = true;
job.Execute(0);
job._isFloat = false;
job.Execute(0);
job._isColor = true;
job.Execute(0);
Say("myJobs", "float " + job._flOutput + ", vector " + job._v3Output + ", colour " + job._colorOut);

// An animated mask driven by the global iSlider.
GameObject animated = new GameObject("animated");
((RectTransform)animated.transform).sizeDelta = new Vector2(100, 100);
UIMeshRenderer animatedRenderer = animated.AddComponent<UIMeshRenderer>();
// The mask shapes below have four points each, hence four UV entries.
animatedRenderer.newUV = new Vector2[4];
maskControl control = animated.AddComponent<maskControl>();
control.readJs("{\"pt\":{\"k\":[{\"t\":0,\"s\":[{\"v\":[[0,0],[100,0],[100,100],[0,100]]}],\"e\":[{\"v\":[[0,0],[100,0],[100,100],[0,100]]}]},"
    + "{\"t\":10,\"s\":[{\"v\":[[20,20],[80,20],[80,80],[20,80]]}],\"e\":[{\"v\":[[40,40],[60,40],[60,60],[40,60]]}]},{\"t\":20}]}}");
// Frames 0 and 10 hit the two full keys and 5 lies halfway between them. Frame 20 is the last key,
// which carries only a time.
foreach (float frame in new[] { 0f, 5f, 10f, 20f })
{
    // The global slider is the only input changed. Two frames are stepped before the vertices are
    // read.
    FsmVariables.GlobalVariables.GetFsmFloat("iSlider").Value = frame;
    Engine.Step();
    Engine.Step();
    Say("maskControl", "iSlider " + frame + ": " + string.Join(" ", animatedRenderer.vertices2D.Select(v => "(" + v.x + "," + v.y + ")")));
}

// Save a template and upload it.
GameObject saver = new GameObject("saver");
Dropdown categories = saver.AddComponent<Dropdown>();
categories.options.Add(new Dropdown.OptionData("Cars,12"));
saveJson save = saver.AddComponent<saveJson>();
save.progressObj = new GameObject("progress");
save.categories = categories;
save.apiKeyTiny = new[] { "key1" };
// The server stores a POST's _jsonfile form field under uploads/ with the templateName as the file
// name.
save.urlUpload = server.Url + "upload";
// The server answers a PUT by storing the body under output/ and replying with JSON that holds
// that file's URL and size.
save.urlShrink = server.Url + "shrink";
save.pathTempJson = Path.Combine(data, "temp.json");
save.inputJsonRaw = Path.Combine(data, "asset.txt");
save.thumbUrl = Path.Combine(data, "picture.png");
PlayerPrefs.SetString("username", "demo");
Engine.Step();
save.saveJsonnow();
Engine.RunUntil(() => !save.progressObj.activeSelf, 1000);
// Single() requires exactly one uploaded file and throws on none or several.
string upload = Directory.GetFiles(Path.Combine(data, "uploads")).Single();
// Substring throws if the upload is shorter than 120 characters.
Say("saveJson", "uploaded " + Path.GetFileName(upload) + ": " + File.ReadAllText(upload).Substring(0, 120) + "...");
Say("saveJson", "ToRGBHex(0.5, 1, 0) = " + save.ToRGBHex(new Color(0.5f, 1, 0)));

// Slide states.
FsmVariables.GlobalVariables.GetFsmArray("listTexture").Values = new object[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
FsmVariables.GlobalVariables.GetFsmFloat("fullTime").Value = 1;
GameObject slides = new GameObject("slides");
// PlayMakerFSM records sent events by name in Fsm.Events, and those names are printed after the
// recording.
slides.AddComponent<PlayMakerFSM>();
saveState state = slides.AddComponent<saveState>();
GameObject[] items = { Slide("first"), Slide("second") };
Engine.Step();
state.addStateObj(items[0]);
state.addStateObj(items[1]);
// Saving starts only after both objects are in saveList.
Engine.RunUntil(() => state.saveList.Count == 2);
state.saveAtStart();
Engine.RunUntil(() => !state.progressing);
items[0].transform.position = new Vector3(1, 2, 3);
// The first object is moved between the state saved at the start and the one saved at index 2. It
// is then moved again, so each load shows which position it restores.
state.saveAtIndex(2);
Engine.RunUntil(() => !state.progressing);
items[0].transform.position = new Vector3(7, 7, 7);
foreach (int index in new[] { 2, 0, 3 })
{
    state.doLoad(index);
    Engine.RunUntil(() => !state.progressing);
    Say("saveState", "doLoad(" + index + "): first at " + items[0].transform.position);
}
mainCamera.GetComponent<AudioSource>().clip = clip;
mainCamera.GetComponent<AudioSource>().Play();
// Recording runs while the camera's clip plays, and the wait ends when that clip stops.
state.recordNow();
Engine.RunUntil(() => !mainCamera.GetComponent<AudioSource>().isPlaying);
Say("saveState", "recorded: " + string.Join(" ", slides.GetComponent<PlayMakerFSM>().Fsm.Events) + "; first got " + string.Join(" ", items[0].GetComponent<PlayMakerFSM>().Fsm.Events));

// Stop the coroutines of one component.
stopall stopper = new GameObject("stopper").AddComponent<stopall>();
// Both coroutines share this array, and each one increments its own slot once per frame.
int[] counts = new int[2];
stopper.StartCoroutine(Count(counts, 0));
// The second coroutine runs on a different stopall on the player object. This shows whether
// stopNow reaches only its own component's coroutines.
player.AddComponent<stopall>().StartCoroutine(Count(counts, 1));
stopper.stopNow();
Engine.Step();
Engine.Step();
Say("stopall", "after stopNow: stopped one at " + counts[0] + ", other at " + counts[1]);

// Capture one frame of the main camera.
capture.captureNow();
Engine.Step();
Say("takePicTex", "captured " + capture.newTex.width + "x" + capture.newTex.height + " of " + capture.newTex.GetPixel(0, 0) + ", events " + string.Join(" ", mainCamera.GetComponent<PlayMakerFSM>().Fsm.Events));

// Each action gets a fresh object and FSM named after its type. Its sent events are therefore kept
// apart, and its coroutines run on that object. The action is returned so its outputs can be read.
T Enter<T>(T action) where T : FsmStateAction
{
    action.Fsm = new GameObject(typeof(T).Name).AddComponent<PlayMakerFSM>().Fsm;
    action.OnEnter();
    return action;
}

static void Say(string script, string result) => Console.WriteLine("[" + script + "] " + result);

// Chunk(3) groups the triangle indices into triples: 0,1,2,0,2,3 prints as (0,1,2) (0,2,3).
static string Describe(Mesh m) =>
    m.vertices.Length + " vertices, triangles " + string.Join(" ", m.triangles.Chunk(3).Select(t => "(" + string.Join(",", t) + ")"));

// The first two keys are fixed as a and b, the third is the given one, and the last two are empty.
static getServiceJustList Service(string url, string code, string last, bool justJson) => new getServiceJustList
{
    urlVal = new FsmString { Value = url }, codeRoom = new FsmString { Value = code }, textParse = new FsmString { Value = "a" }, textParse1 = new FsmString { Value = "b" },
    textParse2 = new FsmString { Value = last }, textParse3 = new FsmString(), textParse4 = new FsmString(), result = new FsmString(), resultString = new FsmString(),
    resultArray = new FsmArray(), justJson = justJson,
};

// Only "first" gets isCap true. Each child is parented to the one before it, giving a chain three
// levels deep under the item.
static GameObject Slide(string name)
{
    GameObject item = new GameObject(name);
    item.AddComponent<stateSaveAndLoad>();
    item.AddComponent<PlayMakerFSM>().FsmVariables.GetFsmBool("isCap").Value = name == "first";
    Transform parent = item.transform;
    for (int level = 0; level < 3; level++)
    {
        Transform child = new GameObject(name + " child").transform;
        child.SetParent(parent);
        parent = child;
    }
    return item;
}

// The loop never ends on its own. Each resume adds one, and yield return null waits one frame, so
// only a stop ends it.
static IEnumerator Count(int[] counts, int index)
{
    while (true)
    {
        counts[index]++;
        yield return null;
    }
}
