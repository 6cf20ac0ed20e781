/*
 * Starts a faded switch to sceneName, at spawnPointName, when a collider carrying a Player
 * component touches this object. This works both as a trigger (OnTriggerEnter) and as a solid
 * collider (OnCollisionEnter). Contacts while the split scene manager reports the scene not ready
 * are ignored, so touches during a load cannot start a second switch.
 */
using RSG;
using UnityEngine;

[RequireComponent(typeof(BoxCollider))]
public class SwitchSceneOnCollision : MonoBehaviour {

	[SerializeField]
	string sceneName;

	public string SceneName {
		get { return this.sceneName; }
	}

	[SerializeField]
	string spawnPointName = PlayerSpawnPoint.defaultName;

	[Dependency]
	public ISplitSceneManager SplitSceneManager { get; set; }

	void Start() {
		App.ResolveDependencies(this);
	}

	void OnTriggerEnter(Collider collider)
	{
		if(collider.GetComponent<Player>() != null)
			TrySwitchingScenes();
	}

	void OnCollisionEnter(Collision collision)
	{
		if (collision.collider.GetComponent<Player>() != null)
			TrySwitchingScenes();
	}

	void OnDrawGizmos()
	{
		Gizmos.DrawIcon (transform.position, "fa-file-code-o_64_0_ffffff_none.png", true);
	}

	void TrySwitchingScenes()
	{
		if(SplitSceneManager.SceneReady)
			SplitSceneManager.SwitchToSceneWithFade(sceneName, spawnPointName);
	}
}
