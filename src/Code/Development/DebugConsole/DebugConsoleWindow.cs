using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using RSG;

/// <summary>
/// A GUI implementation of the console.
/// </summary>
[FactoryCreatable]
public class DebugConsoleWindow
{
	/// <summary>
	/// A list of formatted text strings for output display.
	/// </summary>
	private IList<string> messages = new List<string>();

	/// <summary>
	/// A list of raw text commands that were parsed by the console.
	/// </summary>
	private IList<string> recentCommands = new List<string>();

	/// <summary>
	/// Where we are in traversing the list of recent commands.
	/// </summary>
	private int positionInRecentCommands;

	private string currentText = string.Empty;

	private Vector2 scrollPosition;
	private Rect windowRect = new Rect(20, 20, 500, 500);

	/// <summary>
	/// The gui skin that is used to style the console window.
	/// </summary>
	private GUISkin guiSkin;

	/// <summary>
	/// Determines whether the window's GUI is rendered.
	/// </summary>
	/// <see langword="true" /> if visible; otherwise, <see langword="false" />.
	private bool visible = false;

	/// <summary>
	/// A flag determining if we're currently initializing the window.
	/// </summary>
	private bool initialising = false;

	private static readonly string textInputFieldName = "Input field";

	private IDebugConsole debugConsole;

	/// <summary>
	/// Initializes the debug console with a default "Help" command. Lists the console
	/// usage in the text ready to display.
	/// </summary>
	public DebugConsoleWindow( IDebugConsole debugConsole )
	{
		this.debugConsole = debugConsole;
		debugConsole.RegisterCommand("help", (args) => "Type list for a full list of commands. Commands use the syntax SomeCommand <argument1> <argument2> ... where arguments are separated by spaces. Commands are not case sensitive. Press escape to return to the game.");

		//Pop a message in the console.
		this.messages.Add("Type help for info on usage.");

		this.guiSkin = Resources.Load<GUISkin>("DebugConsole");
	}

	public void Show()
	{
		InputManager.Instance.PushModalUI();
		this.visible = true;
		this.initialising = true;
	}
	
	public void Hide()
	{
		InputManager.Instance.PopModalUI();
		this.visible = false;
	}

	public void ToggleVisibility()
	{
		if (this.visible)
		{
			Hide();
		}
		else
		{
			Show();
		}
	}

	/// <summary>
	/// Renders the GUI.
	/// NB: This is called once for every input, so any code that doesn't care about input (e.g. displaying
	/// a title) needs to be in a method that only runs when an event that is input is fired
	/// (checked via Event.current.isKey for example).
	/// </summary>
	public void OnGUI()
	{
		if ( !this.visible )
		{
			return;
		}

		GUI.skin = this.guiSkin;
		this.windowRect = GUI.Window(0, this.windowRect, ConsoleWindow, "Console");
	}

	/// <summary>
	/// Creates the main window for the console, does most of the work for processing actions and input.
	/// </summary>
	/// <param name="windowId">Window identifier.</param>
	private void ConsoleWindow(int windowId)
	{
		GUI.DragWindow(new Rect(0, 0, 10000, 20));

		this.scrollPosition = GUILayout.BeginScrollView(this.scrollPosition);

		//For every message we have stored, display it in the output window.
		foreach (string message in this.messages)
		{
			GUILayout.Label(message);
		}

		GUILayout.FlexibleSpace();
		GUILayout.EndScrollView();

		GUI.SetNextControlName(textInputFieldName);
		var newCurrentText = GUILayout.TextField(this.currentText, GUILayout.ExpandWidth(true));

		if (newCurrentText != this.currentText) 
		{
			this.currentText = newCurrentText;
			this.positionInRecentCommands = this.recentCommands.Count;
		}
		
		if (Event.current.isKey)
		{
			if (Event.current.keyCode == KeyCode.Return && !Utils.StringIsNullOrWhiteSpace(this.currentText))
			{
				this.RunCommand(this.currentText);
				this.currentText = string.Empty;
			}
			else if (Event.current.keyCode == KeyCode.UpArrow)
			{
				//arrow up - check commands for next success (or do nothing)
				var newCommandPosition = this.positionInRecentCommands - 1;
				if (newCommandPosition < this.recentCommands.Count && newCommandPosition >= 0)
				{
					this.currentText = this.recentCommands[newCommandPosition];
					this.positionInRecentCommands--;
				}
			}
			else if (Event.current.keyCode == KeyCode.DownArrow)
			{
				//arrow down - check commands for next success (or do nothing)
				var newCommandPosition = this.positionInRecentCommands + 1;
				if (newCommandPosition >= this.recentCommands.Count)
				{
					this.currentText = string.Empty;
				}
				else if (newCommandPosition >= 0)
				{
					this.currentText = this.recentCommands[newCommandPosition];
					this.positionInRecentCommands++;
				}
			}
			else if (Event.current.keyCode == KeyCode.Escape)
			{
				this.Hide();
			}
		}

		if (this.initialising)
		{
			GUI.FocusControl(textInputFieldName);
			this.initialising = false;
		}
	}

	/// <summary>
	/// Runs a command by break it into composite shards that make sense to a debug console, i.e. command arguments.
	/// </summary>
	/// <param name="commandText">Command text.</param>
	private void RunCommand(string commandText)
	{
		this.recentCommands.Add(commandText);
		this.positionInRecentCommands = this.recentCommands.Count;

        string[] commandAndArgs = commandText.Split(' ');
		this.messages.Add(this.debugConsole.RunCommand(commandAndArgs[0], commandAndArgs.Skip(1).ToArray()));

		this.scrollPosition.y = float.MaxValue;
	}
}
