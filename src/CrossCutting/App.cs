using RSG;
using RSG.Factory;
using RSG.Scene.Query;
using UnityEngine;

/// <summary>
/// Entry point to dependency injection. Sets up the factory on first use (and again after the
/// engine was reset) along with a hub object that ticks the promise timer and hosts the debug console window.
/// </summary>
public static class App {
	static Factory factory;
	static GameObject hub;

	public static void ResolveDependencies(object obj) {
		if (factory == null || hub == null) {
			SetUp();
		}
		factory.ResolveDependencies(obj);
	}

	static void SetUp() {
		factory = new Factory();
		hub = new GameObject("App");
		Object.DontDestroyOnLoad(hub);

		factory.AutoRegisterTypes(typeof(App).Assembly);
		var promiseTimer = new PromiseTimer();
		factory.AddDependency(typeof(IPromiseTimer), promiseTimer);
		factory.AddDependency(typeof(ISceneQuery), new SceneQuery());

		var hubComponent = hub.AddComponent<Hub>();
		hubComponent.promiseTimer = promiseTimer;
		hubComponent.debugConsoleWindow = factory.Create<DebugConsoleWindow>("DebugConsoleWindow");
	}

	class Hub : MonoBehaviour {
		public IPromiseTimer promiseTimer;
		public DebugConsoleWindow debugConsoleWindow;

		void Update() {
			promiseTimer.Update(Time.deltaTime);
			if (Input.GetKeyDown(KeyCode.BackQuote)) {
				debugConsoleWindow.ToggleVisibility();
			}
		}

		void OnGUI() {
			debugConsoleWindow.OnGUI();
		}
	}
}
