/// <summary>Which NPC roles may use a spawn spot.</summary>
[System.Flags]
public enum RoleFlags
{
    None = 0,
    DefaultFlags = 1,
}
