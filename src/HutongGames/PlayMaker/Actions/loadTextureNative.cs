/*
 * Loads an image file from path through NativeGallery into outputTexture, limited by maxSize, then
 * finishes one frame later.
 */
using System.Collections;

namespace HutongGames.PlayMaker.Actions
{
	[ActionCategory(ActionCategory.String)]
	public class loadTextureNative : FsmStateAction
	{

		public FsmString path;
		public FsmInt maxSize;

		public FsmTexture outputTexture;

		public loadTextureNative ()
		{
		}

		public override void Reset ()
		{
			// Clearing the fields leaves a newly added or reset action with no path, size or
			// target.
			path = null;
			maxSize = null;
			outputTexture = null;
		}

		public override void OnEnter ()
		{
			StartCoroutine (getTextureNow ());
		}

		IEnumerator getTextureNow ()
		{
			outputTexture.Value =
				NativeGallery.LoadImageAtPath (path.Value, maxSize.Value, true, true, false);
			// Waits one frame before finishing.
			yield return outputTexture.Value;

			Finish ();
		}
	}
}
