global using NPCTypes = NPCType;
/// <summary>The old NPC kinds (kept for data that still names them).</summary>
public enum NPCType
{
    None,
}
