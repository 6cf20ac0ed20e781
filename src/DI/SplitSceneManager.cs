/*
 * Keeps a scene named "Shared" loaded and swaps the other, level scenes around it. A switch loads
 * the new scene additively with activation held back until Unity reports 0.9 progress.
 * SetUpNewScene then unloads the level scenes being left, lets the new one activate, makes it
 * active, raises SceneChanged and warps the player to the named spawn point. SceneReady is false
 * from the start of a switch until that last step. Each wait is a promise polled by the injected
 * PromiseTimer, and the constructor registers the LoadScene and WhereAmI console commands.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using RSG;

[RSG.LazySingleton(typeof(ISplitSceneManager))]
public class SplitSceneManager: ISplitSceneManager {
	/// <summary>
	/// FindLoadedScenes leaves out the scene with this name, so a switch never puts Shared in its
	/// unload list.
	/// </summary>
	public static readonly string sharedSceneName = "Shared";
	static readonly float sceneSwitchFadeDuration = 1f;

	Scene sharedScene;
	string newSceneName;

	public event EventHandler SceneChanged;
	public event EventHandler NotifySceneLoadProgress;

	public SplitSceneManager(IDebugConsole debugConsole) {
		InitSharedScene();

		// Any loaded scene other than Shared counts as a ready level; otherwise SceneReady stays
		// false until a switch completes.
		if (FindLoadedScenes().Count >= 1) {
			SceneReady = true;
		}

		debugConsole.RegisterCommand("LoadScene", (args) => {
			if(args.Length < 1) {
				return "Error: must specify scene to load";
			}
			// Arguments are rejoined with spaces so scene names with spaces work, e.g. "LoadScene
			// Boss Room" loads 'Boss Room'.
			var sceneName = String.Join(" ", args);
			SwitchToSceneWithFade(sceneName, PlayerSpawnPoint.defaultName);
			return "Switching to scene '" + sceneName + "'.";
		});
		debugConsole.RegisterCommand("WhereAmI", (args) => {
			return "Currently active scene: " + SceneManager.GetActiveScene().name;
		});
	}

	[RSG.Dependency]
	public RSG.IPromiseTimer PromiseTimer { get; set; }

	void InitSharedScene() {
		// if shared scene is not currently loaded, search all loaded scenes...
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			Scene scene = SceneManager.GetSceneAt(i);
			if (scene.name == sharedSceneName) {
				sharedScene = scene;
				break;
			}
		}
		//...and, if the shared scene is not found, load it additively
		if (sharedScene.buildIndex < 0) {
			SceneManager.LoadScene(sharedSceneName, LoadSceneMode.Additive);
			// The scene that was just requested is taken to be the last entry in the scene list.
			sharedScene = SceneManager.GetSceneAt(SceneManager.sceneCount - 1);
		}
	}

	public int CurrentSceneIndex {
		get {
			var loadedScenes = FindLoadedScenes();
			// Build index of the last non-Shared scene in the list, or -1 when only Shared is
			// open.
			return loadedScenes.Any() ? loadedScenes.Last().buildIndex : -1;
		}
	}

	public PlayerSpawnPoint LastPlayerSpawnPoint { get; private set; }

	public string NewSceneName {
		get {
			return newSceneName;
		}
		private set {
			newSceneName = value;
		}
	}
		
	public IPromise SwitchToSceneWithFade(string sceneName, string spawnPointName) {
		// Cleared first, so code polling SceneReady sees the switch as in progress from this call
		// on.
		SceneReady = false;
	
		// Captured before the new scene is loaded, so the list holds only the scenes being left.
		var scenesToUnload = FindLoadedScenes();
		AsyncOperation asyncLoadScene = null;
		return CameraController.Instance.FadeOut(sceneSwitchFadeDuration)
			.Then(() => {
				asyncLoadScene = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
				// Holding activation keeps the old scene running while the new one loads; progress
				// then stalls at 0.9 until activation is allowed, which is why the wait checks 0.9
				// and not 1.
				asyncLoadScene.allowSceneActivation = false;
				return this.PromiseTimer.WaitUntil(dt => {
					return asyncLoadScene.progress >= 0.9f;
				});
			})
			.Then(() => {
				// Remember that the fade must happen while the OLD scene is still loaded and active.
				return SetUpNewScene(SceneManager.GetSceneByName(sceneName), asyncLoadScene, spawnPointName, scenesToUnload);
			})
			.Then(() => {
				return CameraController.Instance.FadeIn(sceneSwitchFadeDuration);
			})
			.Catch((ex) => {
				// A failure in any step is logged here, and the steps after the failing one do not
				// run.
				Debug.LogException(ex);
			});
	}

	public IPromise SwitchToScene(int sceneIndex, string spawnPointName) {
		// There's some overlap here with the code above, but you could only remove the fade without
		// also having some new variation, e.g. you'd use the shared scene for the loading screen.

		SceneReady = false;

		var scenesToUnload = FindLoadedScenes();
		// Loads by build index rather than by name; there is no fade, and progress is reported
		// through NotifySceneLoadProgress instead.
		var asyncLoadScene = SceneManager.LoadSceneAsync(sceneIndex, LoadSceneMode.Additive);
		asyncLoadScene.allowSceneActivation = false;

		return this.PromiseTimer.WaitUntil(dt => {
			// Raised on every poll with the raw progress, which tops out at 0.9 while activation
			// is held.
			var eventArgs = new SceneLoadProgressEventArgs() { Progress = asyncLoadScene.progress };
			if (NotifySceneLoadProgress != null) {
				NotifySceneLoadProgress(this, eventArgs);
			}
			return asyncLoadScene.progress >= 0.9f;
		}).Then(() => {
			return SetUpNewScene(SceneManager.GetSceneByBuildIndex(sceneIndex), asyncLoadScene, spawnPointName, scenesToUnload);
		}).Catch((ex) => {
			Debug.LogException(ex);
		});
	}

	/// <summary>
	/// Level scenes only: every loaded scene except Shared, in scene-list order, so Last() in
	/// CurrentSceneIndex is the last such entry.
	/// </summary>
	List<Scene> FindLoadedScenes() {
		var scenes = new List<Scene>();
		for (int i = 0; i < SceneManager.sceneCount; i++) {
			Scene scene = SceneManager.GetSceneAt(i);
			if (scene.name != sharedSceneName) {
				scenes.Add(scene);
			}
		}
		return scenes;
	}

	IPromise SetUpNewScene(Scene newScene, AsyncOperation asyncOperation, string spawnPointName, List<Scene> scenesToUnload) {
		NewSceneName = newScene.name;
		// The old name is read before anything is unloaded, while the previous level is still the
		// active scene.
		var eventArgs = new SceneChangedEventArgs() { 
			OldSceneName = SceneManager.GetActiveScene().name
		};

		scenesToUnload.ForEach(scene => {
			// Each previously loaded level is unloaded before the new scene is allowed to
			// activate.
			SceneManager.UnloadScene(scene.buildIndex);
		});

		// Allowing activation lets progress pass 0.9, so isDone can become true.
		asyncOperation.allowSceneActivation = true;
		return this.PromiseTimer.WaitUntil(dt => {
			return asyncOperation.isDone;
		}).Then(() => {
			// The new scene becomes the active one only after it has finished loading.
			SceneManager.SetActiveScene(newScene);
			Resources.UnloadUnusedAssets();
			eventArgs.NewSceneName = SceneManager.GetActiveScene().name;
			// Listeners get both names, e.g. OldSceneName "Level1" and NewSceneName "Level2".
			SceneChanged(this, eventArgs);
			// Warped after activation, so the spawn points of the new scene can be found.
			WarpPlayerToSpawnPoint(spawnPointName);
			SceneReady = true;
		});
	}

	public void WarpPlayerToSpawnPoint(string spawnPointName) {
		var spawnPoints = UnityEngine.Object.FindObjectsOfType<PlayerSpawnPoint>();
		// Matched on spawn point Name. With duplicates the first found is used and a warning is
		// logged; with none the player stays put and LastPlayerSpawnPoint keeps its old value.
		var validSpawnPoints = spawnPoints.Where(spawnPoint => spawnPoint.Name == spawnPointName);
		if (validSpawnPoints.Any()) {
			if (validSpawnPoints.Count() > 1) {
				Debug.LogWarning("Multiple spawn points configured with name \"" + spawnPointName + "\". Warping player to first.");
			}
			var spawnPoint = validSpawnPoints.First();
			LastPlayerSpawnPoint = spawnPoint;
			spawnPoint.WarpPlayerToSpawn();
		}
		else {
			Debug.LogError("No player spawn point configured with name \"" + spawnPointName + "\". Keeping original position from previous scene.");
		}
	}

	/// <summary>
	/// False from the start of a switch until the player has been warped in the new scene.
	/// </summary>
	public bool SceneReady { get; private set; }
}

public class SceneChangedEventArgs: EventArgs {

	public string NewSceneName {
		get; set;
	}

	public string OldSceneName {
		get; set;
	}
}

public class SceneLoadProgressEventArgs: EventArgs {

	public float Progress { get; set; }
}
