/*
 * A cutscene step that waits until Update calls have added up to Duration seconds; a Duration of
 * zero finishes on the first Update.
 */
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public class PauseAction : ICutsceneAction
	{
		public float Duration { get; set; }

		private float timeElapsed;
		
		public void Init()
		{
			Debug.Log("Cutscenes: Pausing for " + Duration + " seconds.");
			this.timeElapsed = 0.0f;
		}

		public Cutscene.Status Update(float deltaTime)
		{
			this.timeElapsed += deltaTime;
			return this.timeElapsed >= this.Duration ? Cutscene.Status.Finished : Cutscene.Status.Running;
		}
	}
}
