using UnityEngine;

/// <summary>
/// Makes an existing GameObject active on activation instead of creating a new instance. Deactivate
/// does nothing, so the object stays active.
/// </summary>
public class SpawnPrefabTrigger : Trigger
{
	public GameObject objectToSpawn;

	public override void Activate(AbstractSwitch activator)
	{
		objectToSpawn.SetActive (true);
	}

	public override void Deactivate (AbstractSwitch activator)
	{
		// No op
	}

	public override bool IsActive {
		get {
			return false;
		}
	}
}
