// Global aliases for names the files use for a class declared under another name (twins). Each line is
// moved into the file that declares its target (so it is in the build exactly when the target is); lines
// whose target is a stand-in in stubs/ stay here.
// NGUI's helpers under the names some files call them (their members are NGUITools', NGUIMath's and NGUIText's).
global using Csk = NGUITools;
global using Cqk = NGUIMath;
global using UtilsNGUI = NGUIMath;
global using UIUtil = NGUIText;
global using GuiTools = NGUITools;
global using CommonInstantiate = NGUITools;
// Names the files use for classes declared under another name, one line a name (this file merges
// as a union, so each part adds its own lines).
// Names that the files use for a class declared under another name (twins), joined here for every file.
// One line a name; a name that only some files use differently is aliased in those files instead.
// One name a line for a class the files use under another name (see README: "Twins").

// The one event bus (Creb), which the files reach under these names as well.
// The UI data store (TUUIDataStore), under these names as well.
// Game modes: the asset class is GameModeImpl.
// Homing data: sent over the wire, and resolved on the client.
// Friend and ignore list answers.
// What OnDeath, OnEnabled and OnDisabled are sent with: the health data (Cum).
// Toast popups: the payload base and the relic reward toast.
// Chat: the friend and ignore requests from the chat's menus, the prompt events, and the system
// line's audience.

// The engine stand-in's Object, under the name Chat uses.
global using UnityObjectUtility = UnityEngine.Object;
