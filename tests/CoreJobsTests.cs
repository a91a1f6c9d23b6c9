/*
 * Tests for PlayMaker actions and components: the package-name action, swipe messages, a
 * slider-positioned audio player, the keyframe interpolation job, slide saving and loading,
 * recording, and coroutine stopping. The helpers Player, Slide and SavedSlides build the scene
 * objects, and Enter runs an action's OnEnter on a fresh PlayMakerFSM. Tests advance time with
 * Engine.Step and Engine.RunUntil. They read results back from FSM variables, the events each FSM
 * received, transforms and audio sources.
 */
using System.Collections;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using Unity.Collections;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CoreJobsTests : SceneTest
{
    [Fact]
    public void GetPackageNameGivesTheIdentifier()
    {
        getPackageName action = Enter(new getPackageName { packageName = new FsmString() });

        // The value equals the identifier that the SceneTest constructor sets.
        Assert.Equal("com.example.tests", action.packageName.Value);
        Assert.True(action.Finished);
    }

    [Fact]
    public void SwipeMessageRaisesOnSwipe()
    {
        ISN_SwipeDirection? got = null;
        ISN_GestureRecognizer.Instance.OnSwipe += d => got = d;

        // The direction arrives as the string "2" and is raised as the enum value 2.
        GameObject.Find("ISN_GestureRecognizer").SendMessage("OnSwipeAction", "2");

        Assert.Equal((ISN_SwipeDirection)2, got);
    }

    static (playAudioCustom, AudioSource, Slider) Player(float sliderValue, bool isSwitch)
    {
        GameObject go = new GameObject("player");
        AudioSource source = go.AddComponent<AudioSource>();
        // A clip of 100 samples at 10 Hz lasts 10 s, which equals the slider maximum. A slider
        // value of 3 therefore means 3 s whether it is read as seconds or as a fraction of the
        // range.
        source.clip = AudioClip.Create("clip", 100, 1, 10, false);
        Slider slider = go.AddComponent<Slider>();
        slider.maxValue = 10;
        slider.value = sliderValue;
        // startTime is a fresh FsmFloat; the first test checks that the action writes into this
        // same instance.
        playAudioCustom action = new playAudioCustom { isSwitch = new FsmBool { Value = isSwitch }, startTime = new FsmFloat(), mySlider = slider };
        Enter(action, go);
        return (action, source, slider);
    }

    [Fact]
    public void PlayAudioCustomPlaysFromTheSliderForFiveSeconds()
    {
        // Entered while paused; the five seconds run once time runs again.
        Time.timeScale = 0;
        (playAudioCustom action, AudioSource source, _) = Player(3, false);
        FsmFloat shared = action.startTime;

        // Playback starts at the slider position even while timeScale is 0.
        Assert.True(Engine.RunUntil(() => source.isPlaying, 10));
        Assert.Equal(3, source.time);
        Assert.Same(shared, action.startTime);
        Assert.Equal(3, shared.Value);
        // With time frozen, five frames pass without the five-second run ending.
        Assert.False(Engine.RunUntil(() => action.Finished, 5));
        // A timeScale of 100 lets the five seconds pass in a few frames.
        Time.timeScale = 100;
        Assert.True(Engine.RunUntil(() => action.Finished));
        Assert.False(source.isPlaying);
    }

    [Fact]
    public void PlayAudioCustomSwitchMaximumAndExit()
    {
        (playAudioCustom switched, AudioSource switchedSource, _) = Player(3, true);
        (playAudioCustom atEnd, AudioSource atEndSource, _) = Player(10, false);
        Engine.RunUntil(() => atEnd.Finished, 10);
        Engine.Step();
        Assert.False(switchedSource.isPlaying);
        Assert.False(switched.Finished);
        Assert.False(atEndSource.isPlaying);
        Assert.True(atEnd.Finished);

        (playAudioCustom exited, AudioSource exitedSource, _) = Player(3, false);
        Engine.RunUntil(() => exitedSource.isPlaying, 10);
        // OnExit stops a source that is still playing.
        exited.OnExit();
        Assert.False(exitedSource.isPlaying);
    }

    [Fact]
    public void MyJobsInterpolatesEveryTrack()
    {
        // Three keys at frames 10, 20 and 30, each with a float, a Vector3 and a colour track.
        myJobs job = new myJobs
        {
            _myFrame = new NativeArray<float>(new[] { 10f, 20f, 30f }, Allocator.Temp),
            _myFloat = new NativeArray<float>(new[] { 0f, 100f, 50f }, Allocator.Temp),
            _myVector = new NativeArray<Vector3>(new[] { Vector3.zero, new Vector3(10, 20, 30), new Vector3(5, 5, 5) }, Allocator.Temp),
            _myColor = new NativeArray<Color>(new[] { new Color(0, 0, 0), new Color(1, 1, 1), new Color(0, 0, 1) }, Allocator.Temp),
        };
        // Before the first key, between keys (one frame ahead), exactly at the last key, after it.
        foreach ((float frame, float t, int from) in new[] { (0f, 0f, 0), (13f, 0.4f, 0), (30f, 1f, 1), (99f, 1f, 1) })
        {
            // The job evaluates one frame ahead. Frame 13 gives t = (14 − 10)/10 = 0.4 between
            // keys 0 and 1. Frame 0 clamps to key 0. Frames 30 and 99 clamp to the last key, which
            // is t = 1 from key 1.
            job._curFrame = frame;
            // The two flags pick the float, then the Vector3, then the colour track. Each Execute
            // writes its own output field, so all three can be compared afterwards.
            job._isFloat = true;
            job.Execute(0);
            job._isFloat = false;
            job._isColor = false;
            job.Execute(0);
            job._isColor = true;
            job.Execute(0);
            // The float is compared to three decimal places.
            Assert.Equal(Mathf.Lerp(job._myFloat[from], job._myFloat[from + 1], t), job._flOutput, 3);
            Assert.Equal(Vector3.Lerp(job._myVector[from], job._myVector[from + 1], t), job._v3Output);
            Assert.Equal(Color.Lerp(job._myColor[from], job._myColor[from + 1], t), job._colorOut);
        }
    }

    /// <summary>
    /// Builds a slide with stateSaveAndLoad and an FSM holding isCap and isPlaying. Below it is a
    /// three-deep child chain; tests move and scale the deepest child.
    /// </summary>
    static GameObject Slide(string name, bool isCap)
    {
        GameObject item = new GameObject(name);
        item.AddComponent<stateSaveAndLoad>();
        PlayMakerFSM fsm = item.AddComponent<PlayMakerFSM>();
        fsm.FsmVariables.GetFsmBool("isCap").Value = isCap;
        fsm.FsmVariables.GetFsmBool("isPlaying").Value = false;
        Transform parent = item.transform;
        for (int level = 0; level < 3; level++)
        {
            Transform child = new GameObject(name + level).transform;
            child.SetParent(parent);
            parent = child;
        }
        return item;
    }

    static (saveState, GameObject[]) SavedSlides()
    {
        // listTexture gets three entries. The tests load slots 0 and 2 and see 3 and −1 refused.
        FsmVariables.GlobalVariables.GetFsmArray("listTexture").Values = new object[] { new Texture2D(1, 1), new Texture2D(1, 1), new Texture2D(1, 1) };
        GameObject main = new GameObject("slides");
        main.AddComponent<PlayMakerFSM>();
        saveState state = main.AddComponent<saveState>();
        GameObject[] items = { Slide("first", true), Slide("second", false) };
        Engine.Step();
        state.addStateObj(items[0]);
        state.addStateObj(items[1]);
        // Registration completes over frames, so the helper waits until saveList holds both
        // slides.
        Engine.RunUntil(() => state.saveList.Count == 2);
        // saveAtStart records the opening state, which is read back later as slot 0.
        state.saveAtStart();
        Engine.RunUntil(() => !state.progressing);
        return (state, items);
    }

    [Fact]
    public void SaveStateSavesAndLoadsSlides()
    {
        (saveState state, GameObject[] items) = SavedSlides();
        Transform first = items[0].transform;
        first.position = new Vector3(1, 2, 3);
        first.GetChild(0).GetChild(0).GetChild(0).position = new Vector3(4, 5, 6);
        // Slot 2 is saved with the root at (1,2,3) and the deep child at (4,5,6).
        state.saveAtIndex(2);
        Engine.RunUntil(() => !state.progressing);
        first.position = new Vector3(9, 9, 9);

        // Loading slot 2 restores both positions and writes the root position into the FSM's subA.
        state.doLoad(2);
        Assert.True(Engine.RunUntil(() => !state.progressing));
        Assert.Equal(new Vector3(1, 2, 3), first.position);
        Assert.Equal(new Vector3(4, 5, 6), first.GetChild(0).GetChild(0).GetChild(0).position);
        Assert.Equal(new Vector3(1, 2, 3), items[0].GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value);

        // Slot 0 holds the state saved by saveAtStart, with the root at the origin.
        state.doLoad(0);
        Engine.RunUntil(() => !state.progressing);
        Assert.Equal(Vector3.zero, first.position);
        Assert.Equal(Vector3.zero, items[0].GetComponent<PlayMakerFSM>().FsmVariables.GetFsmVector3("subA").Value);

        first.position = new Vector3(9, 9, 9);
        foreach (int refused in new[] { 3, -1 })
        {
            // An out-of-range index starts no work and moves nothing.
            state.doLoad(refused);
            Assert.False(state.progressing);
            Engine.Step();
            Assert.Equal(new Vector3(9, 9, 9), first.position);
        }
    }

    [Fact]
    public void SaveStateKeepsEachSlideInItsOwnSlot()
    {
        (saveState state, GameObject[] items) = SavedSlides();
        // late joins after saveAtStart; unsaved joins only after slot 2 has been saved.
        GameObject late = Slide("late", false), unsaved = Slide("unsaved", false);
        Engine.Step();
        state.addStateObj(late);
        Engine.RunUntil(() => state.saveList.Count == 3);
        Transform lateChild = late.transform.GetChild(0).GetChild(0).GetChild(0);
        Transform firstChild = items[0].transform.GetChild(0).GetChild(0).GetChild(0);
        // The late object has saved no slide yet, and its child is scaled to zero.
        late.transform.position = new Vector3(1, 2, 3);
        lateChild.localScale = Vector3.zero;
        state.saveAtIndex(2);
        Engine.RunUntil(() => !state.progressing);
        state.addStateObj(unsaved);
        Engine.RunUntil(() => state.saveList.Count == 4);
        late.transform.position = new Vector3(9, 9, 9);
        lateChild.localScale = Vector3.one;
        firstChild.localScale = Vector3.zero;

        // Loading must restore late's slot 2 data, including the zero scale, and keep first's
        // saved scale of one. It must also finish although unsaved has no slot 2 entry.
        state.doLoad(2);

        Assert.True(Engine.RunUntil(() => !state.progressing, 100));
        Assert.Equal(new Vector3(1, 2, 3), late.transform.position);
        Assert.Equal(Vector3.zero, lateChild.localScale);
        Assert.Equal(Vector3.one, firstChild.localScale);
    }

    [Fact]
    public void RecordNowPlaysEverySlide()
    {
        (saveState state, GameObject[] items) = SavedSlides();
        // fullTime is set very short.
        FsmVariables.GlobalVariables.GetFsmFloat("fullTime").Value = 0.01f;
        GameObject cameraObject = new GameObject("camera") { tag = "MainCamera" };
        cameraObject.AddComponent<Camera>();
        AudioSource music = cameraObject.AddComponent<AudioSource>();
        // The music clip is 10 samples at 10 Hz, one second long; recording is over once it stops.
        music.clip = AudioClip.Create("music", 10, 1, 10, false);
        music.Play();

        state.recordNow();

        Assert.True(Engine.RunUntil(() => !music.isPlaying));
        // The main FSM receives nextState three times.
        Assert.Equal(new[] { "nextState", "nextState", "nextState" }, state.GetComponent<PlayMakerFSM>().Fsm.Events);
        // isCap: play once before the first slide; otherwise after each load from the second slide.
        Assert.Equal(new[] { "play" }, items[0].GetComponent<PlayMakerFSM>().Fsm.Events);
        // The second slide, which has isCap false, receives play twice.
        Assert.Equal(new[] { "play", "play" }, items[1].GetComponent<PlayMakerFSM>().Fsm.Events);
    }

    static IEnumerator Count(int[] counts, int index)
    {
        while (true)
        {
            // The first increment runs inside StartCoroutine; each later one runs once per frame.
            counts[index]++;
            yield return null;
        }
    }

    [Fact]
    public void StopNowStopsOnlyItsOwnCoroutines()
    {
        stopall stopper = new GameObject("stopper").AddComponent<stopall>();
        int[] counts = new int[2];
        stopper.StartCoroutine(Count(counts, 0));
        new GameObject("other").AddComponent<stopall>().StartCoroutine(Count(counts, 1));

        stopper.stopNow();
        Engine.Step();
        Engine.Step();

        // The stopper's coroutine counted only its first pass. The other counted once at start
        // plus once in each of the two steps, giving 3.
        Assert.Equal(new[] { 1, 3 }, counts);
    }
}
