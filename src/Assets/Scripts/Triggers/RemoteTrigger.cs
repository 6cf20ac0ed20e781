using UnityEngine;
using RSG;

/// <summary>
/// Saves its on/off state globally under id, so a RemoteSwitch with the same id can restore it
/// later. The dependency is resolved on first use, because no Start is defined here.
/// </summary>
public class RemoteTrigger : Trigger
{
	[SerializeField, Tooltip("Globally unique id to save in the persistence manager.")]
	string id;

	bool isActive;

	[Dependency]
	public IPersistenceManager PersistenceManager { get; set; }

	#region implemented abstract members of Trigger

	public override void Activate (AbstractSwitch activator)
	{
		// Resolves dependencies if Activate arrives before they have been injected.
		if (PersistenceManager == null) {
			App.ResolveDependencies (this);
		}

		PersistenceManager.RecordEntryGlobal (id, true);
		// Keeps a local copy of the saved state so IsActive needs no lookup.
		isActive = true;
	}

	public override void Deactivate (AbstractSwitch activator)
	{
		if (PersistenceManager == null) {
			App.ResolveDependencies (this);
		}

		PersistenceManager.RecordEntryGlobal (id, false);
		isActive = false;
	}

	public override bool IsActive {
		get {
			return isActive;
		}
	}

	#endregion
}
