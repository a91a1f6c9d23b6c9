/*
 * Draws the waveform of an audio clip into a new texture and shows it on a UI object's RawImage.
 * On entering the state, a coroutine reads every sample, fills a texture the size of the target's
 * RectTransform with the background colour, and plots each sample as one pixel. It then applies
 * the pixels, assigns the texture and finishes. Leaving the state stops the coroutine, so a
 * half-drawn texture is never assigned. Each yield of a plain value only pauses for one frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace HutongGames.PlayMaker.Actions
{
    [ActionCategory(ActionCategory.String)]
    public class getAudio : FsmStateAction
    {
        public FsmObject myClip;
        public FsmGameObject previewWaveForm;
        public FsmFloat totalLengh;
        public FsmColor bgColor;
        public FsmColor waveFormColor;
        UnityEngine.Color[] blank;
        UnityEngine.Coroutine routine;

        public getAudio()
        {
            
        }
        public override void OnEnter()
        {
            routine = StartCoroutine(getAuNow());
            
        }

        public override void OnExit()
        {
            if (routine != null)
            {
                StopCoroutine(routine);
            }

        }
        
        
        IEnumerator getAuNow()
        {
            yield return myClip.Value;
            totalLengh.Value=((UnityEngine.AudioClip)(myClip.Value)).length;
            // Samples are counted per channel, so a stereo clip needs twice as many floats because
            // GetData interleaves the channels.
            int size = ((UnityEngine.AudioClip)(myClip.Value)).samples*((UnityEngine.AudioClip)(myClip.Value)).channels;
            float[] samples = new float[size];
            ((UnityEngine.AudioClip)(myClip.Value)).GetData(samples, 0);
            yield return samples;
            yield return size;
            
            float wid=previewWaveForm.Value.GetComponent<UnityEngine.RectTransform>().rect.width;
            float hei=previewWaveForm.Value.GetComponent<UnityEngine.RectTransform>().rect.height;
            // SetPixels needs one colour for each pixel, so the background array holds width times
            // height entries.
            blank=new UnityEngine.Color[(int)wid*(int)hei];
            for (int i=0;i<blank.Length;i++)
            {
                blank[i] = bgColor.Value;
            }
            UnityEngine.Texture2D mTex = new UnityEngine.Texture2D((int)(wid), (int)(hei));
            mTex.SetPixels(blank);
            yield return mTex;
            
            for (int i=0;i<size;i++)
            {
                // The long cast stops wid*i overflowing on long clips, and the sample range -1..1
                // maps to 0..hei. For example, with wid=200 and size=1000, i=500 gives x=100, and
                // a sample of 0 with hei=100 gives y=50.
                mTex.SetPixel((int)((long)(int)wid * i / size), (int)(hei * (samples[i] + 1) / 2), waveFormColor.Value);
            }
            // Nothing drawn appears until Apply uploads the pixel changes.
            mTex.Apply();
            
            yield return mTex;
            
            previewWaveForm.Value.GetComponent<UnityEngine.UI.RawImage>().texture = mTex;
            
            
            Finish();
        }
    }
}
