/*
 * Tests for actions that load pictures and audio, draw a waveform and capture a camera frame. Pick
 * answers the gallery action through standard input, which is swapped only around OnEnter and then
 * restored. Later frames finish the load and raise the loaded or failed event. Results are checked
 * through FSM values, texture pixels and the events the FSM received.
 */
using System;
using System.IO;
using System.Linq;
using HutongGames.PlayMaker;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PictureJobsTests : SceneTest
{
    /// <summary>Enters the gallery action with the given answer on standard input.</summary>
    static AN_GetImageFromGallery Pick(string answer, bool isAudio)
    {
        TextReader input = Console.In;
        // The answer is on standard input only during Enter, so the action reads it in OnEnter.
        Console.SetIn(new StringReader(answer + "\n"));
        AN_GetImageFromGallery action = Enter(new AN_GetImageFromGallery
        {
            isAudio = isAudio, LoadedTexture = new FsmTexture(), pickedAudio = new FsmObject(),
            loaded = new FsmEvent("loaded"), failed = new FsmEvent("failed"),
        });
        Console.SetIn(input);
        // Waits at most 10 frames; callers assert Finished themselves.
        Engine.RunUntil(() => action.Finished, 10);
        return action;
    }

    [Fact]
    public void GalleryPickLoadsThePicture()
    {
        AN_GetImageFromGallery action = Pick(Data("picture.png"), false);

        Texture2D texture = (Texture2D)action.LoadedTexture.Value;
        // picture.png is 4×2 pixels.
        Assert.Equal((4, 2), (texture.width, texture.height));
        // Rows are bottom-up: the PNG's top row, red first, is row 1.
        Assert.Equal(new Color(1, 0, 0), texture.GetPixel(0, 1));
        // Pixel (3,0) is the last pixel of the bottom row, which is the PNG's second row.
        Assert.Equal(new Color(1, 0, 1), texture.GetPixel(3, 0));
        Assert.Equal(new[] { "loaded" }, action.Fsm.Events);
        Assert.True(action.Finished);
    }

    [Fact]
    public void GalleryPicksAudioAndFailsOnNoPick()
    {
        AN_GetImageFromGallery audio = Pick(Data("automotive-media/tone_a.mp3"), true);
        AudioClip clip = (AudioClip)audio.pickedAudio.Value;
        Assert.Equal((1, 44100), (clip.channels, clip.frequency));
        Assert.InRange(clip.length, 0.3f, 0.4f);
        Assert.Equal(new[] { "loaded" }, audio.Fsm.Events);
        Assert.True(audio.Finished);

        foreach (bool isAudio in new[] { false, true })
        {
            // An empty answer raises failed and finishes, in both picture and audio mode.
            AN_GetImageFromGallery none = Pick("", isAudio);
            Assert.Equal(new[] { "failed" }, none.Fsm.Events);
            Assert.True(none.Finished);
        }
    }

    [Fact]
    public void LoadTextureNativeCapsTheSides()
    {
        // A maxSize of 2 halves the 4×2 picture to 2×1, keeping its aspect. A maxSize of 0 leaves
        // it at 4×2.
        foreach ((int maxSize, int width, int height) in new[] { (2, 2, 1), (0, 4, 2) })
        {
            loadTextureNative action = Enter(new loadTextureNative
            {
                path = new FsmString { Value = Data("picture.png") }, maxSize = new FsmInt { Value = maxSize }, outputTexture = new FsmTexture(),
            });
            Assert.True(Engine.RunUntil(() => action.Finished, 10));
            Assert.Equal((width, height), (action.outputTexture.Value.width, action.outputTexture.Value.height));
        }
    }

    [Fact]
    public void GetAudioDrawsTheWaveform()
    {
        AudioClip clip = new WWW(Data("automotive-media/tone_b.mp3")).GetAudioClip();
        GameObject preview = new GameObject("preview");
        ((RectTransform)preview.transform).sizeDelta = new Vector2(64, 32);
        RawImage image = preview.AddComponent<RawImage>();
        Color background = new Color(0, 0, 0), wave = new Color(0, 1, 0);

        getAudio action = Enter(new getAudio
        {
            myClip = new FsmObject { Value = clip }, previewWaveForm = new FsmGameObject { Value = preview }, totalLengh = new FsmFloat(),
            bgColor = new FsmColor { Value = background }, waveFormColor = new FsmColor { Value = wave },
        });

        Assert.True(Engine.RunUntil(() => action.Finished, 20));
        Assert.Equal(clip.length, action.totalLengh.Value);
        float[] samples = new float[clip.samples * clip.channels];
        clip.GetData(samples, 0);
        // Sample i lands in column ⌊64·i/N⌋, using long to avoid overflow. Its row is ⌊32·(s+1)/2⌋
        // mod 32, so s = 0 gives row 16 and s = 1 gives 32, which wraps to row 0.
        var lit = samples.Select((s, i) => (x: (int)(64L * i / samples.Length), y: (int)(32 * (s + 1) / 2) % 32)).ToHashSet();
        Texture2D texture = (Texture2D)image.texture;
        Assert.Equal((64, 32), (texture.width, texture.height));
        for (int x = 0; x < 64; x++)
        {
            for (int y = 0; y < 32; y++)
            {
                // Every pixel not hit by a sample must keep the background colour.
                Assert.Equal(lit.Contains((x, y)) ? wave : background, texture.GetPixel(x, y));
            }
        }
    }

    [Fact]
    public void TakePicTexCapturesOneFrame()
    {
        GameObject go = new GameObject("camera") { tag = "MainCamera" };
        Camera camera = go.AddComponent<Camera>();
        camera.targetTexture = new RenderTexture(8, 6, 24);
        camera.backgroundColor = new Color(0.25f, 0.5f, 0.75f);
        PlayMakerFSM fsm = go.AddComponent<PlayMakerFSM>();
        takePicTex capture = go.AddComponent<takePicTex>();
        Engine.Step();
        // Before captureNow no texture exists.
        Assert.Null(capture.newTex);

        capture.captureNow();
        Engine.Step();

        Assert.Same(capture.newTex, capture._newTex);
        Assert.Equal((8, 6), (capture.newTex.width, capture.newTex.height));
        // All 48 pixels of the 8×6 frame equal the camera's clear colour.
        Assert.All(Enumerable.Range(0, 48), i => Assert.Equal(camera.backgroundColor, capture.newTex.GetPixel(i % 8, i / 8)));
        Engine.Step();
        // One frame after the capture, the FSM receives the event f.
        Assert.Equal(new[] { "f" }, fsm.Fsm.Events);
    }
}
