/// <summary>Something shown with an icon on the map.</summary>
public interface IMapIconData
{
}
