using System;

/// <summary>
/// Registers and runs console commands. See DebugConsole.cs.
/// </summary>
public interface IDebugConsole
{
	void RegisterCommand(string command, Func<string[], string> func);

	string RunCommand(string command, params string[] args);

	void UnregisterCommand(string command);
}
