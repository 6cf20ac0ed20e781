/*
 * Switches scenes by name with a fade, or by index, and returns an RSG promise for each switch;
 * also exposes load events, readiness and the last spawn point.
 */
using System;
using RSG;

public interface ISplitSceneManager {
	event EventHandler SceneChanged;
	event EventHandler NotifySceneLoadProgress;

	bool SceneReady { get; }
	string NewSceneName { get; }
	PlayerSpawnPoint LastPlayerSpawnPoint { get; }

	IPromise SwitchToSceneWithFade(string sceneName, string spawnPointName);
	IPromise SwitchToScene(int sceneIndex, string spawnPointName);
}
