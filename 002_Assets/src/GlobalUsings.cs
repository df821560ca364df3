// NGUI's helpers under the names some files call them (their members are NGUITools', NGUIMath's and NGUIText's).
global using Csk = NGUITools;
global using Cqk = NGUIMath;
global using UtilsNGUI = NGUIMath;
global using UIUtil = NGUIText;
global using GuiTools = NGUITools;
global using CommonInstantiate = NGUITools;
