/// <summary>A capture point's waypoint goes off the scorebar.</summary>
public class GameAlertClearSpecificWaypoint : Cueb
{
    public KOTHCapturePointComponent capturePoint;
}
