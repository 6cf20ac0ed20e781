/*
 * Passes a new clip and volume to the scene's SceneAudioController on activation. The fade
 * settings are passed on only when changingMusic is true, and only after ChangeToNewTrack.
 */
using UnityEngine;

public class TrackChangeTrigger : Trigger {
	public AudioClip trackToChangeTo;
	SceneAudioController sceneAudioController;

	[SerializeField]
	bool changingMusic = true;

	[Range(0.0f, 1.0f), SerializeField]
	float volumeToChangeTo = 0.8f;

	[Header("Fade In/Out Parameters")]

	[Tooltip("Set volume to end previous clip at here"), Range(0.0f,1.0f), 
		 SerializeField]
	float fadeOutThreshold = 0.01f;

	[Tooltip("Set volume change per second when fading here"),
		Range(0.0f,1.0f), SerializeField]
	float fadeSpeed = 0.05f;

	void Start() {
		// Start finds the controller in any loaded scene, so Activate relies on Start having run
		// first.
		sceneAudioController = Utils.ExpectComponentInLoadedScenes<SceneAudioController> ();
	}

	public override void Activate (AbstractSwitch activator) {
		sceneAudioController.ChangeToNewTrack (changingMusic, trackToChangeTo, volumeToChangeTo);
		// When changingMusic is false, the controller keeps whatever fade parameters it already
		// has.
		if (changingMusic) {
			sceneAudioController.SetUpFadeParameters (fadeOutThreshold, fadeSpeed);
		}
	}

	public override void Deactivate (AbstractSwitch activator) {
		// No op
	}

	#region implemented abstract members of Trigger
	public override bool IsActive {
		get {
			return false;
		}
	}
	#endregion
}
