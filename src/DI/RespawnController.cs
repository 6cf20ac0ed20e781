/*
 * Puts the player back at the last spawn point the scene manager recorded, after starting a
 * fade-in, and moves every Enemy in the loaded scenes back to its starting position.
 */
using UnityEngine;
using System;
using RSG;

public class RespawnController {
	static readonly float fadeDuration = 1.0f;
	private static RespawnController instance = null;

	public RespawnController() {
		// Fills the [RSG.Dependency] properties, so SplitSceneManager is set before RespawnNow
		// reads it.
		App.ResolveDependencies(this);
	}

	[RSG.Dependency]
	public ISplitSceneManager SplitSceneManager { get; set; }

	/**
	 * Class can be used without defining a service binding.
	 */
	public static RespawnController Instance {
		get {
			if (instance == null) {
				instance = new RespawnController();
			}
			return instance;
		}
	}

	public void RespawnNow() {
		CameraController.Instance.FadeIn(fadeDuration);
		this.SplitSceneManager.LastPlayerSpawnPoint.WarpPlayerToSpawn();

		Enemy[] enemies = UnityEngine.Object.FindObjectsOfType<Enemy>();
		foreach (Enemy enemy in enemies) {
			enemy.transform.position = enemy.StartingPosition;
		}
	}
}
