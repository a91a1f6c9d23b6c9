/*
 * On state entry, finds the AudioSource on the owner target and runs a coroutine that restarts
 * playback from the slider's position, storing that time in startTime. Playback stops after five
 * seconds, at once if isSwitch is set, or when the state exits.
 */
using HutongGames.PlayMaker;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.Audio)]
	public class playAudioCustom : FsmStateAction
	{
		public FsmBool isSwitch;
		
		public FsmOwnerDefault gameObject;
		public FsmFloat startTime;
		public bool isFade;
		AudioSource audio;
		public Slider mySlider;
		
		public override void OnEnter()
		{
			GameObject go = Fsm.GetOwnerDefaultTarget(gameObject);
			audio = go.GetComponent<AudioSource>();
			
			if (audio.isPlaying)
			{
				StopCoroutine(StartCoroutine(this.playNow()));
			}
			
			StartCoroutine(this.playNow());
		}
		
		
		public override void OnExit()
		{
			if (audio.clip != null && audio.isPlaying)
			{
				audio.Stop();
			}
		}
		
		IEnumerator playNow()
		{
			if (audio.clip != null)
			{
				if (audio.isPlaying)
				{
					audio.Stop();
				}
				
				// Yielding a plain value waits one frame before the slider is read.
				yield return mySlider.value;
				
				if (mySlider.value < mySlider.maxValue)
				{
					audio.time = mySlider.value;
					startTime.Value = audio.time;
					audio.Play();
					if (isSwitch.Value == true)
					{
						audio.Stop();
						// Leaves without calling Finish, so the state stays active until something
						// else exits it.
						yield break;
					}
					
					yield return new WaitForSeconds(5f);
					
					if (audio.clip != null && audio.isPlaying)
					{
						audio.Stop();
					}
				}
			}
			
			Finish();
			
			yield break;
			
		}
		
	}
}
