// SKELETON
public interface IMapIconData
{
}
