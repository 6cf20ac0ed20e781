/*
 * Loads the scene named sceneToLoad when activated. With no mode argument, LoadScene replaces the
 * scenes that are currently loaded.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class LoadSceneTrigger : Trigger {
	[SerializeField]
	string sceneToLoad;
	public override bool IsActive {
		get {
			return false;
		}
	}

	public override void Activate(AbstractSwitch activator) {
		SceneManager.LoadScene (sceneToLoad);
	}

	public override void Deactivate (AbstractSwitch activator) {
	}
}
