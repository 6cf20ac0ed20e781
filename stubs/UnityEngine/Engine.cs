// Stand-in for the Unity engine: the player loop and object lifecycle — Awake/OnEnable/Start/OnDisable/
// OnDestroy, activation, parenting across scenes, deferred Destroy, Instantiate placement, scene builds,
// and the order of one frame (driven by Host.Step).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	internal static class Engine
	{
		// Every GameObject made since the last reset (so that Reset can destroy them all).
		static readonly List<GameObject> created = new List<GameObject>();

		// The scene whose build function is running, and the components added meanwhile (Awake waits for the build).
		internal static SceneData building;
		static List<Component> deferredAwake;

		static readonly List<Object> pendingDestroy = new List<Object>();
		static readonly List<KeyValuePair<Object, float>> timedDestroy = new List<KeyValuePair<Object, float>>();

		static float fixedAccumulator;

		internal static void Reset()
		{
			foreach (GameObject go in created)
			{
				foreach (Component c in go.components) c.destroyed = true;
				go.destroyed = true;
			}
			created.Clear();
			building = null;
			deferredAwake = null;
			pendingDestroy.Clear();
			timedDestroy.Clear();
			fixedAccumulator = 0f;
			Coroutines.Reset();
		}

		// ---- where objects live ----

		internal static void RegisterNewRoot(GameObject go)
		{
			created.Add(go);
			SceneData scene = building ?? SceneManager.SceneForNewObjects();
			go.sceneData = scene;
			scene.roots.Add(go);
		}

		internal static void RegisterPrefab(GameObject go) { created.Add(go); }

		/// Active GameObjects of the loaded scenes (and DontDestroyOnLoad), depth first, roots in creation order.
		internal static List<GameObject> LiveGameObjects()
		{
			var result = new List<GameObject>();
			foreach (SceneData scene in SceneManager.WorldScenes())
			{
				foreach (GameObject root in scene.roots.ToArray()) CollectActive(root, result);
			}
			return result;
		}

		static void CollectActive(GameObject go, List<GameObject> result)
		{
			if (go.destroyed || !go.activeSelfValue) return;
			result.Add(go);
			foreach (Transform child in go.transform.children.ToArray()) CollectActive(child.gameObject, result);
		}

		static List<MonoBehaviour> LiveBehaviours()
		{
			var result = new List<MonoBehaviour>();
			foreach (GameObject go in LiveGameObjects())
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour mb) result.Add(mb);
				}
			}
			return result;
		}

		static void SetSceneRecursive(GameObject go, SceneData scene)
		{
			go.sceneData = scene;
			foreach (Transform child in go.transform.children) SetSceneRecursive(child.gameObject, scene);
		}

		static IEnumerable<GameObject> Subtree(GameObject go)
		{
			yield return go;
			foreach (Transform child in go.transform.children.ToArray())
			{
				foreach (GameObject d in Subtree(child.gameObject)) yield return d;
			}
		}

		// ---- lifecycle ----

		internal static void OnComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (go.sceneData == null) return;   // a prefab: never woken
			if (building != null)
			{
				c.awakePending = true;
				deferredAwake.Add(c);
			}
			else if (go.IsLive)
			{
				Awaken(c);
			}
		}

		static void Awaken(Component c)
		{
			c.awoken = true;
			c.awakePending = false;
			if (c is MonoBehaviour mb) Messages.Send(mb, "Awake");
			if (c is Behaviour b && b.enabledValue && !b.enabledState && !c.destroyed && c.gameObject.IsLive) SendEnable(b);
		}

		static void SendEnable(Behaviour b)
		{
			b.enabledState = true;
			if (b is MonoBehaviour mb) Messages.Send(mb, "OnEnable");
		}

		static void SendDisable(Behaviour b)
		{
			b.enabledState = false;
			if (b is MonoBehaviour mb) Messages.Send(mb, "OnDisable");
		}

		// The GameObject has just become live: wake what never woke, enable what is enabled.
		static void ActivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.destroyed) continue;
				if (!go.IsLive) return;
				if (!c.awoken)
				{
					if (!c.awakePending) Awaken(c);
				}
				else if (c is Behaviour b && b.enabledValue && !b.enabledState)
				{
					SendEnable(b);
				}
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelfValue) ActivateTree(child.gameObject);
			}
		}

		// The GameObject has just stopped being live: disable its behaviours, stop their coroutines.
		static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c is Behaviour b && b.enabledState) SendDisable(b);
				if (c is MonoBehaviour mb) Coroutines.StopAll(mb);
			}
			foreach (Transform child in go.transform.children.ToArray())
			{
				if (child.gameObject.activeSelfValue) DeactivateTree(child.gameObject);
			}
		}

		internal static void SetActive(GameObject go, bool value)
		{
			if (go.activeSelfValue == value) return;
			bool wasLive = go.IsLive;
			go.activeSelfValue = value;
			bool isLive = go.IsLive;
			if (wasLive && !isLive) DeactivateTree(go);
			else if (!wasLive && isLive) ActivateTree(go);
		}

		internal static void SetEnabled(Behaviour b, bool value)
		{
			if (b.enabledValue == value) return;
			b.enabledValue = value;
			if (!b.awoken || b.gameObject == null || !b.gameObject.IsLive) return;
			if (value && !b.enabledState) SendEnable(b);
			else if (!value && b.enabledState) SendDisable(b);
		}

		internal static void Reparent(Transform t, Transform newParent, bool worldPositionStays)
		{
			if (ReferenceEquals(t.parent, newParent)) return;
			if (newParent != null && newParent.IsChildOf(t))
			{
				Debug.LogError("Cannot make '" + t.name + "' a child of its own descendant '" + newParent.name + "'.");
				return;
			}
			GameObject go = t.gameObject;
			bool wasLive = go.IsLive;
			Vector3 worldPosition = t.position;
			Quaternion worldRotation = t.rotation;
			Vector3 worldScale = t.lossyScale;

			if (t.parent == null) go.sceneData?.roots.RemoveAll(r => ReferenceEquals(r, go));
			t.AttachTo(newParent);
			SceneData scene = newParent != null ? newParent.gameObject.sceneData : go.sceneData;
			if (newParent == null && scene != null) scene.roots.Add(go);
			SetSceneRecursive(go, scene);

			if (worldPositionStays)
			{
				t.position = worldPosition;
				t.rotation = worldRotation;
				t.localScale = newParent == null ? worldScale : DivideScale(worldScale, newParent.lossyScale);
			}

			bool isLive = go.IsLive;
			if (wasLive && !isLive) DeactivateTree(go);
			else if (!wasLive && isLive) ActivateTree(go);
		}

		static Vector3 DivideScale(Vector3 a, Vector3 b)
		{
			return new Vector3(b.x != 0f ? a.x / b.x : 0f, b.y != 0f ? a.y / b.y : 0f, b.z != 0f ? a.z / b.z : 0f);
		}

		internal static void PlaceInstantiatedRoot(GameObject root, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
		{
			created.AddRange(Subtree(root));
			Transform t = root.transform;
			if (parent != null)
			{
				Vector3 worldPosition = t.localPosition;
				Quaternion worldRotation = t.localRotation;
				Vector3 worldScale = t.localScale;
				t.AttachTo(parent);
				SetSceneRecursive(root, parent.gameObject.sceneData);
				if (worldSpace)
				{
					t.position = worldPosition;
					t.rotation = worldRotation;
					t.localScale = DivideScale(worldScale, parent.lossyScale);
				}
			}
			else
			{
				SceneData scene = building ?? SceneManager.SceneForNewObjects();
				SetSceneRecursive(root, scene);
				scene.roots.Add(root);
			}
			if (placed)
			{
				t.position = position;
				t.rotation = rotation;
			}

			if (root.sceneData == null) return;   // instantiated into a prefab
			if (building != null)
			{
				foreach (GameObject go in Subtree(root))
				{
					foreach (Component c in go.components)
					{
						c.awakePending = true;
						deferredAwake.Add(c);
					}
				}
			}
			else if (root.IsLive)
			{
				ActivateTree(root);
			}
		}

		/// Runs a scene's build function; the objects it made wake once it returns.
		internal static void Build(SceneData scene, Action build)
		{
			SceneData outerScene = building;
			List<Component> outerDeferred = deferredAwake;
			building = scene;
			deferredAwake = new List<Component>();
			List<Component> made;
			try
			{
				build?.Invoke();
			}
			finally
			{
				made = deferredAwake;
				building = outerScene;
				deferredAwake = outerDeferred;
			}
			if (building != null)
			{
				deferredAwake.AddRange(made);
				return;
			}
			foreach (Component c in made)
			{
				c.awakePending = false;
				if (!c.destroyed && !c.awoken && c.gameObject.IsLive) Awaken(c);
			}
		}

		// ---- destroy ----

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (ReferenceEquals(obj, null)) return;
			if (delay <= 0f)
			{
				if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj);
			}
			else
			{
				timedDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
			}
		}

		static void ProcessDestroys()
		{
			for (int i = timedDestroy.Count - 1; i >= 0; i--)
			{
				if (Time.time >= timedDestroy[i].Value)
				{
					pendingDestroy.Add(timedDestroy[i].Key);
					timedDestroy.RemoveAt(i);
				}
			}
			while (pendingDestroy.Count > 0)
			{
				Object[] batch = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (Object obj in batch) DestroyNow(obj);
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (ReferenceEquals(obj, null) || obj.destroyed) return;
			if (obj is GameObject go)
			{
				if (go.IsLive) DeactivateTree(go);
				DestroyTree(go);
				Transform t = go.transform;
				if (t.parent != null) t.AttachTo(null);
				else go.sceneData?.roots.RemoveAll(r => ReferenceEquals(r, go));
			}
			else if (obj is Component c)
			{
				if (c is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				if (c is Behaviour b && b.enabledState) SendDisable(b);
				if (c.awoken && c is MonoBehaviour mb) Messages.Send(mb, "OnDestroy");
				if (c is MonoBehaviour owner) Coroutines.StopAll(owner);
				c.gameObject?.components.RemoveAll(x => ReferenceEquals(x, c));
				c.destroyed = true;
			}
			else
			{
				obj.destroyed = true;
			}
		}

		static void DestroyTree(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (c.awoken && c is MonoBehaviour mb)
				{
					Messages.Send(mb, "OnDestroy");
					Coroutines.StopAll(mb);
				}
				c.destroyed = true;
			}
			go.destroyed = true;
			foreach (Transform child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
		}

		// ---- one frame ----

		internal static void Frame(float deltaTime)
		{
			Time.BeginFrame(deltaTime);
			Input.BeginFrame();

			// Start, before the first Update.
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (!mb.started && mb.enabledState && !mb.destroyed && mb.gameObject.IsLive)
				{
					mb.started = true;
					if (Messages.Send(mb, "Start") is IEnumerator routine && mb.gameObject.IsLive) mb.StartCoroutine(routine);
				}
			}

			// FixedUpdate and the physics step, at fixedDeltaTime in scaled time.
			fixedAccumulator += Time.deltaTime;
			while (Time.fixedDeltaTime > 0f && fixedAccumulator >= Time.fixedDeltaTime - 1E-5f)
			{
				fixedAccumulator -= Time.fixedDeltaTime;
				Time.inFixedStep = true;
				try
				{
					SendToStarted("FixedUpdate");
					Physics.Simulate(Time.fixedDeltaTime);
				}
				finally
				{
					Time.inFixedStep = false;
				}
			}

			SendToStarted("Update");
			NavMeshAgent.MoveAgents(Time.deltaTime);
			Coroutines.Tick(false);
			SendToStarted("LateUpdate");
			// Contact messages go out once a frame, after LateUpdate, while Unity sends its
			// collision and trigger messages inside each fixed step, right after the physics
			// simulation.
			Physics.SendContactMessages();
			RenderImages();
			GUI.RunOnGUI();
			Coroutines.Tick(true);
			// A Destroy with no delay takes effect only here, after OnGUI and the end-of-frame
			// coroutines, while Unity also waits until the Update loop ends but destroys before
			// rendering.
			ProcessDestroys();
			SceneManager.ProcessAsyncLoads();
		}

		static void SendToStarted(string message)
		{
			foreach (MonoBehaviour mb in LiveBehaviours())
			{
				if (mb.started && mb.enabledState && !mb.destroyed && mb.gameObject.IsLive && Messages.Has(mb, message))
				{
					Messages.Send(mb, message);
				}
			}
		}

		internal static List<MonoBehaviour> EnabledBehaviours(string message)
		{
			return LiveBehaviours().Where(mb => mb.enabledState && Messages.Has(mb, message)).ToList();
		}

		// OnRenderImage on the enabled behaviours of GameObjects with an enabled Camera.
		static void RenderImages()
		{
			foreach (MonoBehaviour mb in EnabledBehaviours("OnRenderImage"))
			{
				Camera camera = mb.GetComponent<Camera>();
				if (camera == null || !camera.enabledValue) continue;
				if (!mb.enabledState || mb.destroyed) continue;
				// Source and destination are new RenderTextures made for each call, while Unity
				// passes the image the camera rendered and the target it goes to.
				Messages.Send(mb, "OnRenderImage", new RenderTexture(), new RenderTexture());
			}
		}
	}
}
