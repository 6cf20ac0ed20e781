/*
 * A cutscene step that starts a camera fade in Init. It keeps running until the fade's promise
 * resolves and sets the completion flag.
 */
using RSG.Scene.Query;
using System;

namespace Assets.Code.Cutscenes.Actions
{

	public class FadeAction : ICutsceneAction
	{

		/// <summary>
		/// Must be exactly "FadeIn" or "FadeOut"; any other value, including null, makes Init
		/// throw.
		/// </summary>
		public string fadeType;
		private bool fadeComplete;

		public float Duration { get; set; }

		public void Init()
		{
			var cameraController = CameraController.Instance;
			// Cleared before the fade starts, so an action that is run again does not finish at
			// once.
			fadeComplete = false;

			if (fadeType == "FadeIn")
			{
				cameraController.FadeIn(Duration).Then(() => {
					fadeComplete = true;
				});
			}
			else if (fadeType == "FadeOut")
			{
				cameraController.FadeOut(Duration).Then(() => {
					fadeComplete = true;
				});
			}
			else
			{
				throw new ApplicationException("FadeAction: Fade type was not specified. Use \"FadeIn\" or \"FadeOut\".");
			}
		}

		public Cutscene.Status Update(float deltaTime)
		{
            return fadeComplete ? Cutscene.Status.Finished : Cutscene.Status.Running;
		}
	}

}
