/// <summary>A capture point became the active one.</summary>
public class GameAlertKOTHLocationActive : Cueb
{
    public KOTHCapturePointComponent capturePoint;
}
