/// <summary>Shows or hides the public mission's scorebar.</summary>
public class GameAlertSetVisibility : Cueb
{
    public bool active;
}
