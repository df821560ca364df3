/// <summary>Why a faction selection failed.</summary>
public enum Cbc
{
    SERVER_ERROR,
}
