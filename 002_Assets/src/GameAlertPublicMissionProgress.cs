/// <summary>Progress (0..1) of the running public mission.</summary>
public class GameAlertPublicMissionProgress : Cueb
{
    public float progress;
}
