// SKELETON
public interface ITrackedEntity
{
}
