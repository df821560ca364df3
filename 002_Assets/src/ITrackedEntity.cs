/// <summary>Something the HUD tracks.</summary>
public interface ITrackedEntity
{
}
