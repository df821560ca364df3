/// <summary>Flags on a chat line: where it goes.</summary>
[System.Flags]
public enum ChatModifier
{
    None = 0,
    Global = 1,
    Group = 2,
}
