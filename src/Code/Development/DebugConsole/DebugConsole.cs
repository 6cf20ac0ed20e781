/*
 * Keeps a table of named console commands, each a function that takes the argument strings and
 * returns output text. Names are lowercased when stored and when looked up, so commands ignore
 * case. The constructor adds the built-in commands, and other code can register more later.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using RSG;
using UnityEngine;

/// <summary>
/// Implementation of IDebugConsole. This is quite a lightweight class that knows how to manage commands.
/// The actual execution of commands is handled by separate methods.
/// For an example that registers commands see DebugConsoleWindow.cs.
/// </summary>
[Singleton(typeof(IDebugConsole))]
public class DebugConsole : IDebugConsole
{
	/// <summary>
	/// Keys are always lowercase, because every access lowercases the name first.
	/// </summary>
	private IDictionary<string, Func<string[], string>> commands = new Dictionary<string, Func<string[], string>>();

	/// <summary>
	/// Default constructor. Registers some built in commands.
	/// </summary>
	public DebugConsole()
	{
		// The lambda reads the table when it runs, so it also lists commands registered after
		// construction, sorted and one per line.
		this.RegisterCommand("List", (args) =>
			string.Join("\n", commands.Keys.OrderBy(key => key).ToArray()));

		this.RegisterCommand("SysInfo", (args) => "*** System information ***\n"
			+ "deviceName: " + SystemInfo.deviceName + "\n"
			+ "deviceType: " + SystemInfo.deviceType + "\n"
			+ "deviceModel: " + SystemInfo.deviceModel + "\n"
			+ "graphicsDeviceName: " + SystemInfo.graphicsDeviceName + "\n"
			+ "graphicsDeviceType: " + SystemInfo.graphicsDeviceType + "\n"
			+ "graphicsDeviceVendor: " + SystemInfo.graphicsDeviceVendor + "\n"
			+ "graphicsDeviceVersion: " + SystemInfo.graphicsDeviceVersion + "\n"
			+ "graphicsMemorySize: " + SystemInfo.graphicsMemorySize + "\n"
			+ "operatingSystem: " + SystemInfo.operatingSystem + "\n"
			+ "processorCount: " + SystemInfo.processorCount + "\n"
			+ "processorType: " + SystemInfo.processorType + "\n"
			+ "processorFrequency: " + SystemInfo.processorFrequency + "\n"
			+ "systemMemorySize: " + SystemInfo.systemMemorySize + "\n");

		this.RegisterCommand("Quit", (args) => {	
			// Application.Quit has no effect in the editor, so the returned text tells the user
			// why the editor keeps running.
			Application.Quit();
			return Application.isEditor ? "Quitting disabled due to running in the editor." : "Quitting application NOW";
		});
	}

	public void RegisterCommand(string command, Func<string[], string> func)
	{
		// Dictionary.Add throws if the name is already there in any casing, e.g. "list" after the
		// built-in "List".
		this.commands.Add(command.ToLower(), func);
	}

	public string RunCommand(string command, params string[] args)
	{
		if (!this.commands.ContainsKey(command.ToLower()))
		{
			// An unknown command gives an error message as text, not an exception, so the caller
			// can show it like any other output.
			return "Error: no command found matching name '" + command + "'";
		}

		try
		{
			return this.commands[command.ToLower()].Invoke(args);
		}
		catch(Exception e)
		{
			// A failing command is logged, and its exception text is returned, so the console
			// keeps running.
			Debug.LogException(e);
			return "Exception thrown while running command: " + e.ToString();
		}
	}

	public void UnregisterCommand(string command)
	{
		// Removing a name that is not registered does nothing.
		this.commands.Remove(command.ToLower());
	}
}
