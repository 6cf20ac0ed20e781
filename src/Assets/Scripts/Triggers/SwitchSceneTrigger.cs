using RSG;
using UnityEngine;

/// <summary>
/// Starts a faded switch to sceneName at spawnPointName when activated. Dependencies are resolved
/// on first use, and unlike SwitchSceneOnCollision it does not check whether the scene is ready.
/// </summary>
public class SwitchSceneTrigger : Trigger
{

	[SerializeField]
	string sceneName;

	public string SceneName {
		get { return this.sceneName; }
	}

	[SerializeField]
	string spawnPointName = PlayerSpawnPoint.defaultName;

	[Dependency]
	public ISplitSceneManager SplitSceneManager { get; set; }


	#region implemented abstract members of Trigger
	public override bool IsActive {
		get {
			return false;
		}
	}

	public override void Activate (AbstractSwitch activator)
	{
		if (SplitSceneManager == null)
			App.ResolveDependencies (this);

		// Done ends the promise chain, so a rejection from the switch is not silently dropped.
		SplitSceneManager.SwitchToSceneWithFade(sceneName, spawnPointName).Done();
	}

	public override void Deactivate (AbstractSwitch activator)
	{
		// No op
	}
	#endregion
}
