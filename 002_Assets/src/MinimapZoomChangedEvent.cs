/// <summary>The minimap's zoom level changed.</summary>
public class MinimapZoomChangedEvent : Cueb
{
    public int level;
}
