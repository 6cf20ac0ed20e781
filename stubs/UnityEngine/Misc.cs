// Stand-in for the Unity engine: small services — Resources (assets the host registered), Application,
// Screen, SystemInfo (this machine's plain values), QualitySettings, Gizmos (no-ops), ScriptableObject.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject, new() { return new T(); }
		public static ScriptableObject CreateInstance(Type type) { return (ScriptableObject)Activator.CreateInstance(type, true); }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal static void Reset() { assets.Clear(); }
		internal static void Register(string path, Object asset) { assets[path] = asset; }

		/// The asset registered at this path, or null.
		public static Object Load(string path)
		{
			return path != null && assets.TryGetValue(path, out Object asset) && asset ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static Object Load(string path, Type systemTypeInstance)
		{
			Object asset = Load(path);
			return asset != null && systemTypeInstance.IsInstanceOfType(asset) ? asset : null;
		}

		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			operation.Complete();
			return operation;
		}

		public static void UnloadAsset(Object assetToUnload) { }
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		WindowsEditor = 7,
		LinuxPlayer = 13,
		LinuxEditor = 16
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }
		public static bool isPlaying { get { return true; } }
		public static bool isFocused { get { return true; } }
		public static bool runInBackground { get; set; }
		public static int targetFrameRate { get; set; } = -1;
		public static string productName { get { return "BeeGame"; } }
		public static string version { get { return "1.0"; } }
		public static string unityVersion { get { return "5.4.0f3"; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		public static string persistentDataPath { get { return AppContext.BaseDirectory; } }

		public static RuntimePlatform platform
		{
			get
			{
				if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows)) return RuntimePlatform.WindowsPlayer;
				if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX)) return RuntimePlatform.OSXPlayer;
				return RuntimePlatform.LinuxPlayer;
			}
		}

		/// Asks the host to stop (Host.QuitRequested).
		public static void Quit()
		{
			Host.QuitRequested = true;
			Debug.Log("Application.Quit()");
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;
		public static bool fullScreen { get; set; }
		public static float dpi { get { return 96f; } }

		internal static void Reset()
		{
			width = 1920;
			height = 1080;
		}
	}

	public enum DeviceType { Unknown = 0, Handheld = 1, Console = 2, Desktop = 3 }

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " PC"; } }
		public static string deviceUniqueIdentifier { get { return Environment.MachineName; } }
		public static string graphicsDeviceName { get { return "Null Device"; } }
		public static Rendering.GraphicsDeviceType graphicsDeviceType { get { return Rendering.GraphicsDeviceType.Null; } }
		public static string graphicsDeviceVendor { get { return "None"; } }
		public static string graphicsDeviceVersion { get { return "NULL 1.0 [1.0]"; } }
		public static int graphicsMemorySize { get { return 0; } }
		public static string operatingSystem { get { return RuntimeInformation.OSDescription; } }
		public static int processorCount { get { return Environment.ProcessorCount; } }
		public static string processorType { get { return RuntimeInformation.ProcessArchitecture.ToString(); } }
		public static int processorFrequency { get { return 0; } }
		public static int systemMemorySize { get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); } }
	}

	public static class QualitySettings
	{
		static int level = 5;

		internal static void Reset() { level = 5; }

		public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = index; }
	}

	public static class Gizmos
	{
		public static Color color { get; set; } = Color.white;

		public static void DrawIcon(Vector3 center, string name) { }
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
		public static void DrawLine(Vector3 from, Vector3 to) { }
		public static void DrawRay(Vector3 from, Vector3 direction) { }
		public static void DrawSphere(Vector3 center, float radius) { }
		public static void DrawWireSphere(Vector3 center, float radius) { }
		public static void DrawCube(Vector3 center, Vector3 size) { }
		public static void DrawWireCube(Vector3 center, Vector3 size) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { OpenGL2 = 0, Direct3D9 = 1, Direct3D11 = 2, Null = 4, OpenGLCore = 17, Vulkan = 21 }
}
