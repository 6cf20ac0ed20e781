// Stand-in for the Unity engine: small services — Resources (assets the host registered), Application,
// Screen, SystemInfo (this machine's plain values), QualitySettings, Gizmos (no-ops), ScriptableObject.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace UnityEngine
{
	public class ScriptableObject : Object
	{
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

		internal static void Reset() { assets.Clear(); }
		internal static void Register(string path, Object asset) { assets[path] = asset; }

		/// The asset registered at this path, or null.
		public static Object Load(string path)
		{
			// Only assets registered through Register are found, where Unity loads from the
			// project's Resources folders.
			return path != null && assets.TryGetValue(path, out Object asset) && asset ? asset : null;
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }

		public static AsyncOperation UnloadUnusedAssets()
		{
			var operation = new AsyncOperation();
			// Nothing is unloaded and the operation is done at once, where Unity unloads unused
			// assets asynchronously.
			operation.Complete();
			return operation;
		}
	}

	public static class Application
	{
		public static bool isEditor { get { return false; } }

		/// Asks the host to stop (Host.QuitRequested).
		public static void Quit()
		{
			// Only a flag is set and a line logged, where a Unity player quits.
			Host.QuitRequested = true;
			Debug.Log("Application.Quit()");
		}
	}

	public static class Screen
	{
		public static int width { get; internal set; } = 1920;
		public static int height { get; internal set; } = 1080;

		internal static void Reset()
		{
			width = 1920;
			height = 1080;
		}
	}

	public enum DeviceType { Desktop = 3 }

	public static class SystemInfo
	{
		public static string deviceName { get { return Environment.MachineName; } }
		public static DeviceType deviceType { get { return DeviceType.Desktop; } }
		public static string deviceModel { get { return RuntimeInformation.OSArchitecture + " PC"; } }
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

		public static int GetQualityLevel() { return level; }
	}

	public static class Gizmos
	{
		public static void DrawIcon(Vector3 center, string name, bool allowScaling) { }
	}
}

namespace UnityEngine.Rendering
{
	public enum GraphicsDeviceType { Null = 4 }
}
