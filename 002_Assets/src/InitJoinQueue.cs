/// <summary>The player joined a matchmaking queue.</summary>
public class InitJoinQueue : Cueb
{
}
