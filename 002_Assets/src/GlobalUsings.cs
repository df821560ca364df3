// Global aliases for names the files use for a class declared under another name (twins). Each line is
// moved into the file that declares its target (so it is in the build exactly when the target is); lines
// whose target is a stand-in in stubs/ stay here.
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
