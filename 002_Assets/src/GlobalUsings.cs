// Global aliases whose target is a stand-in in stubs/: names the files use for a class declared under another
// name. An alias whose target is declared in the game's files sits at the top of the file that declares it.
// NGUI's helpers under the names some files call them (their members are NGUITools', NGUIMath's and NGUIText's).
global using GuiTools = NGUITools;

// The engine stand-in's Object, under the name Chat uses.
global using UnityObjectUtility = UnityEngine.Object;
