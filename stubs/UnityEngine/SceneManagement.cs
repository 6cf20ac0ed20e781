// Stand-in for the Unity engine: UnityEngine.SceneManagement (Scene, SceneManager, LoadSceneMode) and
// UnityEngine.AsyncOperation. Scenes are registered by the host (name, build index, build function);
// loading one runs its build function. An async load is listed at once (not yet loaded), its progress
// rises over two frames to 0.9, and once allowSceneActivation is true it is built during a later frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// A load request waits in pendingLoads as an AsyncOperation whose scene is already listed.
	/// ProcessAsyncLoads advances it or completes it, and Activate then marks the scene loaded,
	/// picks the active scene and runs its build function.
	/// </summary>
	public class AsyncOperation : YieldInstruction
	{
		public bool isDone { get; internal set; }
		public float progress { get; internal set; }
		public bool allowSceneActivation { get; set; } = true;

		// A scene load in progress.
		internal SceneManagement.SceneData scene;
		internal Action build;
		internal SceneManagement.LoadSceneMode mode;

		internal void Complete()
		{
			progress = 1f;
			isDone = true;
		}
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single = 0, Additive = 1 }

	internal sealed class SceneData
	{
		internal int handle;
		internal string name;
		internal int buildIndex = -1;
		internal bool isLoaded;
		internal readonly List<GameObject> roots = new List<GameObject>();
	}

	public struct Scene
	{
		readonly int m_Handle;

		internal Scene(int handle) { m_Handle = handle; }

		internal SceneData data { get { return SceneManager.Lookup(m_Handle); } }

		public string name { get { return data?.name; } }
		public int buildIndex { get { return data != null ? data.buildIndex : -1; } }

		public bool IsValid() { return SceneManager.IsListed(data); }

		public GameObject[] GetRootGameObjects()
		{
			SceneData d = data;
			if (d == null || !d.isLoaded) return new GameObject[0];
			return d.roots.Where(go => !go.destroyed).ToArray();
		}

		public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
		public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
		public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
		public override int GetHashCode() { return m_Handle; }
		public override string ToString() { return name; }
	}

	public static class SceneManager
	{
		sealed class Registration
		{
			internal string name;
			internal int buildIndex;
			internal Action build;
		}

		static readonly List<Registration> registered = new List<Registration>();
		static readonly Dictionary<int, SceneData> byHandle = new Dictionary<int, SceneData>();
		static readonly List<SceneData> scenes = new List<SceneData>();        // loaded and loading, in load order
		static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
		static SceneData active;
		static SceneData dontDestroyOnLoad;
		static SceneData untitled;      // holds objects made while no scene is loaded
		static int nextHandle;

		internal static void Reset()
		{
			registered.Clear();
			byHandle.Clear();
			scenes.Clear();
			pendingLoads.Clear();
			active = null;
			dontDestroyOnLoad = null;
			untitled = null;
		}

		internal static void Register(string name, int buildIndex, Action build)
		{
			registered.RemoveAll(r => r.name == name || r.buildIndex == buildIndex);
			registered.Add(new Registration { name = name, buildIndex = buildIndex, build = build });
		}

		internal static SceneData Lookup(int handle)
		{
			return handle != 0 && byHandle.TryGetValue(handle, out SceneData data) ? data : null;
		}

		internal static bool IsListed(SceneData data)
		{
			return data != null && (scenes.Contains(data) || (data.isLoaded && (data == dontDestroyOnLoad || data == untitled)));
		}

		static SceneData NewScene(string name, int buildIndex)
		{
			var data = new SceneData { handle = ++nextHandle, name = name, buildIndex = buildIndex };
			byHandle[data.handle] = data;
			return data;
		}

		/// The scenes whose objects run: loaded scenes, then DontDestroyOnLoad, then the untitled one.
		internal static List<SceneData> WorldScenes()
		{
			var world = scenes.Where(s => s.isLoaded).ToList();
			if (dontDestroyOnLoad != null) world.Add(dontDestroyOnLoad);
			if (untitled != null) world.Add(untitled);
			return world;
		}

		internal static SceneData SceneForNewObjects()
		{
			if (active != null && active.isLoaded) return active;
			SceneData loaded = scenes.FirstOrDefault(s => s.isLoaded);
			if (loaded != null) return loaded;
			if (untitled == null)
			{
				untitled = NewScene("Untitled", -1);
				untitled.isLoaded = true;
			}
			return untitled;
		}

		internal static void MoveToDontDestroyOnLoad(GameObject root)
		{
			if (root.sceneData == null || root.destroyed) return;
			if (dontDestroyOnLoad == null)
			{
				dontDestroyOnLoad = NewScene("DontDestroyOnLoad", -1);
				dontDestroyOnLoad.isLoaded = true;
			}
			if (root.sceneData == dontDestroyOnLoad) return;
			root.sceneData.roots.RemoveAll(r => ReferenceEquals(r, root));
			dontDestroyOnLoad.roots.Add(root);
			SetScene(root, dontDestroyOnLoad);
		}

		static void SetScene(GameObject go, SceneData scene)
		{
			go.sceneData = scene;
			foreach (Transform child in go.transform.children) SetScene(child.gameObject, scene);
		}

		// ---- queries ----

		public static int sceneCount { get { return scenes.Count; } }

		public static Scene GetSceneAt(int index)
		{
			if (index < 0 || index >= scenes.Count) throw new ArgumentException("Invalid scene index " + index + " (sceneCount is " + scenes.Count + ")");
			return new Scene(scenes[index].handle);
		}

		public static Scene GetActiveScene() { return active != null ? new Scene(active.handle) : default(Scene); }

		public static bool SetActiveScene(Scene scene)
		{
			SceneData data = scene.data;
			if (data == null || !scenes.Contains(data) || !data.isLoaded)
			{
				throw new ArgumentException("SceneManager.SetActiveScene failed; scene '" + scene.name + "' is not loaded and therefore cannot be set active");
			}
			active = data;
			return true;
		}

		public static Scene GetSceneByName(string name)
		{
			SceneData data = scenes.FirstOrDefault(s => s.name == name);
			return data != null ? new Scene(data.handle) : default(Scene);
		}

		public static Scene GetSceneByBuildIndex(int buildIndex)
		{
			SceneData data = scenes.FirstOrDefault(s => s.buildIndex == buildIndex);
			return data != null ? new Scene(data.handle) : default(Scene);
		}

		// ---- loading ----

		static Registration Find(string name) { return registered.FirstOrDefault(r => r.name == name); }
		static Registration Find(int buildIndex) { return registered.FirstOrDefault(r => r.buildIndex == buildIndex); }

		static string NotInBuild(string scene)
		{
			return "Scene '" + scene + "' couldn't be loaded because it has not been added to the build settings or the AssetBundle has not been loaded.";
		}

		public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

		/// <summary>
		/// Unity's LoadScene finishes in the next frame. Here the old scenes are destroyed and the
		/// new one is built before this returns.
		/// </summary>
		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Registration registration = Find(sceneName);
			if (registration == null) Debug.LogError(NotInBuild(sceneName));
			else LoadNow(registration, mode);
		}

		static void LoadNow(Registration registration, LoadSceneMode mode)
		{
			SceneData data = NewScene(registration.name, registration.buildIndex);
			if (mode == LoadSceneMode.Single) UnloadAllBut(null);
			scenes.Add(data);
			Activate(data, registration.build, mode);
		}

		/// Throws ArgumentException for a scene that is not registered.
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			// For a scene that is not in the build, Unity logs this error and returns null, while
			// this stub throws.
			Registration registration = Find(sceneName);
			if (registration == null) throw new ArgumentException(NotInBuild(sceneName));
			return StartAsync(registration, mode);
		}

		/// Throws ArgumentException for a build index that is not registered.
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode)
		{
			Registration registration = Find(sceneBuildIndex);
			if (registration == null) throw new ArgumentException(NotInBuild("build index " + sceneBuildIndex));
			return StartAsync(registration, mode);
		}

		static AsyncOperation StartAsync(Registration registration, LoadSceneMode mode)
		{
			SceneData data = NewScene(registration.name, registration.buildIndex);
			scenes.Add(data);
			var operation = new AsyncOperation { scene = data, build = registration.build, mode = mode };
			pendingLoads.Add(operation);
			return operation;
		}

		// Called at the end of each frame.
		internal static void ProcessAsyncLoads()
		{
			foreach (AsyncOperation operation in pendingLoads.ToArray())
			{
				if (!scenes.Contains(operation.scene))
				{
					pendingLoads.Remove(operation);   // unloaded before it finished
					continue;
				}
				if (operation.progress >= 0.9f && operation.allowSceneActivation)
				{
					pendingLoads.Remove(operation);
					if (operation.mode == LoadSceneMode.Single) UnloadAllBut(operation.scene);
					Activate(operation.scene, operation.build, operation.mode);
					operation.Complete();
				}
				else
				{
					operation.progress = Mathf.Min(0.9f, operation.progress + 0.45f);
				}
			}
		}

		static void Activate(SceneData data, Action build, LoadSceneMode mode)
		{
			data.isLoaded = true;
			if (active == null || !active.isLoaded || mode == LoadSceneMode.Single) active = data;
			if (mode == LoadSceneMode.Single || scenes.Count(s => s.isLoaded) == 1) Time.LevelLoaded();
			Engine.Build(data, build);
		}

		// ---- unloading ----

		static void UnloadAllBut(SceneData keep)
		{
			foreach (SceneData scene in scenes.ToArray())
			{
				if (scene != keep && scene.isLoaded) Unload(scene);
			}
			if (untitled != null)
			{
				foreach (GameObject root in untitled.roots.ToArray()) Engine.DestroyNow(root);
				untitled = null;
			}
		}

		static void Unload(SceneData scene)
		{
			foreach (GameObject root in scene.roots.ToArray()) Engine.DestroyNow(root);
			scene.roots.Clear();
			scene.isLoaded = false;
			scenes.Remove(scene);
			if (active == scene) active = scenes.FirstOrDefault(s => s.isLoaded);
		}

		static bool UnloadData(SceneData data, string what)
		{
			if (data == null || !data.isLoaded)
			{
				Debug.LogError("Unloading the scene " + what + " failed: it is not loaded.");
				return false;
			}
			Unload(data);
			return true;
		}

		/// Unloads now: the scene's objects are destroyed (OnDestroy runs) before this returns.
		public static bool UnloadScene(int sceneBuildIndex)
		{
			return UnloadData(scenes.FirstOrDefault(s => s.isLoaded && s.buildIndex == sceneBuildIndex), "with build index " + sceneBuildIndex);
		}
	}
}
