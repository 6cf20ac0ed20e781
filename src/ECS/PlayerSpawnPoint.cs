/*
 * Marks a spawn location. Warping sends the player to this transform's position and facing and
 * clears the player's drowning flag.
 */
using UnityEngine;

public class PlayerSpawnPoint : MonoBehaviour {
	public static readonly string defaultName = "default";

	[SerializeField]
	string name = defaultName;
	public string Name {
		get {
			return name;
		}
		private set {
			name = value;
		}
	}
	[RSG.Dependency]
	public IPlayerManager PlayerManager { get; set; }

	public void WarpPlayerToSpawn() {
		// Dependencies are resolved here if they were not injected beforehand.
		if (PlayerManager == null) {
			App.ResolveDependencies(this);
		}

		PlayerManager.WarpToPosition(transform.position, transform.forward);
		PlayerManager.Player.Drowning = false;

	}

	private void OnDrawGizmos() {
		Gizmos.DrawIcon(this.transform.position, "spawn-point", true);
	}
}
