/// <summary>Shows or hides the headquarters timer.</summary>
public class HeadquartersResultEvent : Cueb
{
    public bool active;
}
