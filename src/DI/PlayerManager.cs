/*
 * Finds the player, camera and dynamic spawner in the loaded scenes on first use, and moves all
 * three together to a new spot.
 */
using UnityEngine;

[RSG.LazySingleton(typeof(IPlayerManager))]
public class PlayerManager : IPlayerManager {
	/// <summary>
	/// Each cached reference is filled by its property's first access and reused after that.
	/// </summary>
	DynamicSpawnerController dynamicSpawner;
	CameraController camera;
	Player player;

	public Player Player {
		get {
			if (player == null) {
				player = Utils.ExpectComponentInLoadedScenes<Player>();
			}
			return player;
		}
	}

	private DynamicSpawnerController DynamicSpawner {
		get {
			if (dynamicSpawner == null) {
				dynamicSpawner = Utils.ExpectComponentInLoadedScenes<DynamicSpawnerController>();
			}
			return dynamicSpawner;
		}
	}

	private CameraController Camera {
		get {
			if (camera == null) {
				camera = Utils.ExpectComponentInLoadedScenes<CameraController>();
			}
			return camera;
		}
	}

	public void WarpToPosition(Vector3 position, Vector3 orientation) {
		Player.transform.position = position;
		// The camera keeps its follow offset from the new position.
		Camera.transform.position = position + Camera.FollowOffset;
		// The spawner's nav mesh agent is off while its transform is set, and is turned back on
		// once it stands at the new position.
		DynamicSpawner.DisableNavMeshAgent();
		DynamicSpawner.transform.position = position;
		DynamicSpawner.EnableNavMeshAgent();
		Player.transform.forward = orientation;
	}
}
