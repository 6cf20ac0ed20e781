using UnityEngine;

/// <summary>
/// Restores the switch's saved state under id once the split scene manager reports the scene ready.
/// If no entry exists for id, the switch is left as it is.
/// </summary>
public class RemoteSwitch : AbstractSwitch
{
	[SerializeField,
	Tooltip("Globally unique id to load from the persistence manager.")]
	string id;

	void Start ()
	{
		App.ResolveDependencies (this);

		PromiseTimer.WaitUntil(t => SplitSceneManager.SceneReady).Then(() => {
			bool isActive;
			if (PersistenceManager.TryGetEntry (id, out isActive)) {
				if (isActive) {
					Activate ();
				} else {
					Deactivate ();
				}
			}
		});
	}
}
