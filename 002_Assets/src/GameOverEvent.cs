/// <summary>The match is over.</summary>
public class GameOverEvent : Cueb
{
}
