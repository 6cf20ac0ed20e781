/*
 * On activation, records that the key was found, then enables the spawn target and runs the
 * cutscene check, in that order. GetIfKeyFound reports the flag, and nothing in this class resets
 * it.
 */
using UnityEngine;

public class KeyholeTrigger : Trigger
{

	public CheckIfJaShouldDieTrigger cutsceneCheck;
	public SpawnPrefabTrigger spawnPrefabTrigger;
	bool keyFound = false;

	public override void Activate(AbstractSwitch activator)
	{
		keyFound = true;
		spawnPrefabTrigger.Activate(null);
		cutsceneCheck.Activate(null);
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

	public bool GetIfKeyFound()
	{
		return keyFound;
	}
}
