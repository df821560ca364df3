using System;
using UnityEngine;

/// <summary>
/// The key binding scriptable object.
/// </summary>
[Serializable]
public class KeyBindingTable : ScriptableObject
{
	/// <summary>
	/// All the arrays start null until the asset supplies them.
	/// </summary>
	public KeyBindingGroup[] groups = null;
	public ActionCommand[] hiddenCommands = null;
	public GroupedCommands groupedCommands = null;
	public ConnectedCommands[] connectedCommands = null;
}

/// <summary>
/// In-game action group displayed to the player in the input lobby display.
/// </summary>
[Serializable]
public class KeyBindingGroup
{
	public string groupName;
	public TextID groupText;
	/// <summary>
	/// Entries are shown in array order within the group.
	/// </summary>
	public KeyBindingCommand[] entries; // all commands in group
}

/// <summary>
/// A single in game action to be displayed to a player, with the text to display and key binding abstraction to use to get the bind
/// </summary>
[Serializable]
public class KeyBindingCommand
{
	public string commandName; // only used for debugging purposes
	/// <summary>
	/// Context and key index together select the binding to display, and actionIndex is the
	/// fallback for key names.
	/// </summary>
	public InputToAction.InputContext contextIndex; 
	public InputToAction.BindingKeySlot keyIndex;
	public InputToAction.ActionIndex actionIndex; // used for getting key names when the KeyBindingIndex isn't enough
	public TextID commandText;
}

[Serializable]
public class ActionCommand
{
	public string commandName; // only used for debugging purposes
	public InputToAction.InputContext contextIndex; 
	public InputToAction.ActionIndex actionIndex;
}

[Serializable]
public class GroupedCommands
{
	/// <summary>
	/// Commands are split into the bot list and the vehicle list.
	/// </summary>
	public ActionCommand[] botGroup;
	public ActionCommand[] vehicleGroup;
}

[Serializable]
public class ConnectedCommands
{
	public string commandName; // only used for debugging purposes
	public ActionCommand boundAction;
	/// <summary>
	/// Actions listed here are grouped with boundAction.
	/// </summary>
	public ActionCommand[] connectedActions;
}
