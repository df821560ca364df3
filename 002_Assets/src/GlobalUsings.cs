global using Cqi = EnumExtensions;
global using Cocb = Fabric.ActionType;
