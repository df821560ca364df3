global using LayerUtils = Layers;
using UnityEngine;
using Logging;

/// <summary>Wrapper for working with Unity collision layers</summary>
public static class Layers
{
	/// <summary>The default layer. Everything not defined in another layer is included here</summary>
	public static readonly int DefaultIndex = NameToLayer("Default");
	/// <summary>Default layer collision bit</summary>
	public static readonly int DefaultBit = 1 << DefaultIndex;

	/// <summary>Special case - rendered areas near target boxes</summary>
	public static readonly int TargetBoxesIndex = NameToLayer("TargetBoxes");
	/// <summary>TargetBoxes layer collision bit</summary>
	public static readonly int TargetBoxesBit = 1 << TargetBoxesIndex;

	/// <summary>Layer that the NPCs are physically on. Used to decide which surfaces NPCs can walk on</summary>
	public static readonly int NpcsIndex = NameToLayer("NPC");
	/// <summary>NPCs layer collision bit</summary>
	public static readonly int NpcsBit = 1 << NpcsIndex;

	/// <summary>Special case - rendered areas with reflecting materials. Needs NPC collision bit to know for sure</summary>
	public static readonly int ReflectingElementsIndex = NameToLayer("reflecting elements");
	/// <summary>ReflectingElements layer collision bit</summary>
	public static readonly int ReflectingElementsBit = 1 << ReflectingElementsIndex;

	/// <summary>Layer that the Npcs allow to be passed through (Bullets)</summary>
	public static readonly int NpcPassableIndex = NameToLayer("NPCPassable");
	/// <summary>Whether the Npcs allow to be passed through (Bullets)</summary>
	public static readonly int NpcPassableBit = 1 << NpcPassableIndex;

	/// <summary>Layer that the Autobots can passthrough that also stops autobot bullets</summary>
	public static readonly int AutobotPassableIndex = NameToLayer("AutobotPassable");
	/// <summary>AutobotPassable layer bit</summary>
	public static readonly int AutobotPassableBit = 1 << AutobotPassableIndex;

	/// <summary>Layer that is needed for autobot bullets to hit an autobot barrier - so that it is possible to hit autobots through their barriers</summary>
	public static readonly int AutobotWeaponIndex = NameToLayer("AutobotWeapon");
	/// <summary>AutobotWeapon layer bit</summary>
	public static readonly int AutobotWeaponBit = 1 << AutobotWeaponIndex;

	/// <summary>Layer that the Decepticons can passthrough that also stops decepticon bullets</summary>
	public static readonly int DecepticonPassableIndex = NameToLayer("DecepticonPassable");
	/// <summary>DecepticonPassable layer bit</summary>
	public static readonly int DecepticonPassableBit = 1 << DecepticonPassableIndex;

	/// <summary>Layer that is needed for decoptiocon bullets to hit an decepticon barrier - so that it is possible to hit decepticons through their barriers</summary>
	public static readonly int DecepticonWeaponIndex = NameToLayer("DecepticonWeapon");
	/// <summary>DecepticonWeapon layer bit</summary>
	public static readonly int DecepticonWeaponBit = 1 << DecepticonWeaponIndex;

	/// <summary>A device-specific layer colliding with DecepticonPlayerPassable that is used to restrict character collision with decepticon barriers on the autobot side.</summary>
	public static readonly int DecepticonPlayersIndex = NameToLayer("DecepticonPlayer");
	/// <summary>DecepticonPlayers layer bit</summary>
	public static readonly int DecepticonPlayersBit = 1 << DecepticonPlayersIndex;

	/// <summary>A device-specific layer colliding with AutobotPlayerPassable that is used to restrict character collision with autobot barriers on the decepticon side.</summary>
	public static readonly int AutobotPlayersIndex = NameToLayer("AutobotPlayer");
	/// <summary>AutobotPlayers layer bit</summary>
	public static readonly int AutobotPlayersBit = 1 << AutobotPlayersIndex;

	/// <summary>Physical barrier on the decepticon side agains autobot weapon fire</summary>
	public static readonly int DecepticonBarrierIndex = NameToLayer("DecepticonBarrier");
	/// <summary>DecepticonBarrier layer bit</summary>
	public static readonly int DecepticonBarrierBit = 1 << DecepticonBarrierIndex;

	/// <summary>Physical barrier on the autobot side agains decepticon weapon fire</summary>
	public static readonly int AutobotBarrierIndex = NameToLayer("AutobotBarrier");
	/// <summary>AutobotBarrier layer bit</summary>
	public static readonly int AutobotBarrierBit = 1 << AutobotBarrierIndex;

	/// <summary>Layer for generically passable boundary type geometry around edges of all play areas that can be excluded simultaneously with DecepticonPlayers / AutobotPlayers</summary>
	public static readonly int PlayerBoundaryIndex = NameToLayer("PlayerBoundary");
	/// <summary>PlayerBoundaryIndex bit</summary>
	public static readonly int PlayerBoundaryBit = 1 << PlayerBoundaryIndex;

  /// <summary>GUI3D layer index for button meshes</summary>
  public static readonly int GUI3DIndex = NameToLayer("GUI3D");
  /// <summary>GUI3D layer bit</summary>
  public static readonly int GUI3DBit = 1 << GUI3DIndex;

  /// <summary>CullingGroup0 layer index</summary>
  public static readonly int CullingGroup0Index = NameToLayer("CullingGroup0");
  /// <summary>CullingGroup0 layer bit</summary>
  public static readonly int CullingGroup0Bit = 1 << CullingGroup0Index;

  /// <summary>CullingGroup1 layer index</summary>
  public static readonly int CullingGroup1Index = NameToLayer("CullingGroup1");
  /// <summary>CullingGroup1 layer bit</summary>
  public static readonly int CullingGroup1Bit = 1 << CullingGroup1Index;

  /// <summary>CullingGroup2 layer index</summary>
  public static readonly int CullingGroup2Index = NameToLayer("CullingGroup2");
  /// <summary>CullingGroup2 layer bit</summary>
  public static readonly int CullingGroup2Bit = 1 << CullingGroup2Index;

	/// <summary>NPC safe area opo the base layer</summary>
	public static readonly int NpcSafeAreaIndex = NameToLayer("NpcSafeArea");
	/// <summary>NPC safe area opo the base bit</summary>
	public static readonly int NpcSafeAreaBit = 1 << NpcSafeAreaIndex;


  /// <summary>
  /// Resolves a layer name once, when the static fields are first initialised, so every Index/Bit
  /// field here depends on the names matching the Unity layer settings exactly.
  /// </summary>
  private static int NameToLayer(string name)
  {
    // LayerMask.NameToLayer returns -1 for an unknown name; the error is logged but -1 is still
    // returned.
    var ret = LayerMask.NameToLayer(name);
    // With -1 the matching Bit field becomes 1 << -1, which C# masks to 1 << 31, so a missing
    // layer silently maps to bit 31 instead of failing.
    if(ret == -1)
	    	Logger.Error<GameLog>(GameLog.CONFIGURATION, new [] {"Unknown layer \"" + name + "\" - please update Layers.cs to match the layers configured in Unity!"} );
	    return ret;
  }

  /// <summary>Returns if the provided index is a player index</summary>
  public static bool IsPlayerIndex(int index)
  {
    // Only the two faction player layers count; PlayerBoundary and the barrier layers return
    // false.
    return index == AutobotPlayersIndex || index == DecepticonPlayersIndex;
  }
}
