/*
 * The base for camera pans. A subclass picks the target in Init and calls InitForPosition. Update
 * then eases the camera from its starting position to the target over Duration and clears the
 * panning flag when it finishes.
 */
using UnityEngine;

namespace Assets.Code.Cutscenes.Actions
{
	public abstract class PanningAction : ICutsceneAction
	{
		public float Duration { get; set; }

		private float timeElapsed;
		private CameraController cameraController;
		private Vector3 initialPosition;
		private Vector3 targetPosition;

		public abstract void Init();

		protected void InitForPosition(Vector3 position)
		{
			targetPosition = position;
			timeElapsed = 0.0f;
			cameraController = CameraController.Instance;
			initialPosition = cameraController.GetPositionWithoutOffset();
			cameraController.cutscenePanningToObject = true;
		}

		public Cutscene.Status Update(float deltaTime)
		{
			// Clamping keeps the fraction at most 1, so the last frame lands exactly on the
			// target.
			this.timeElapsed = Mathf.Min(this.timeElapsed + deltaTime, this.Duration);
			// A Duration of zero jumps straight to the end. For example, with Duration 2 and 0.5 s
			// elapsed, the fraction is 0.25 before easing.
			var normalizedElapsedTime = this.Duration == 0.0f ? 1.0f : this.timeElapsed / this.Duration;
			var position = Vector3.Lerp(this.initialPosition, this.targetPosition, Utils.SmoothSinerp(normalizedElapsedTime));
			this.cameraController.MoveToPosition(position);
			var result = this.timeElapsed >= this.Duration ? Cutscene.Status.Finished : Cutscene.Status.Running;
            if (result == Cutscene.Status.Finished)
			{
				this.cameraController.cutscenePanningToObject = false;
			}
			return result;
		}
	}
}
