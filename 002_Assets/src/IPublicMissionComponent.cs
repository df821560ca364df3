/// <summary>Marks the components that make up a public mission.</summary>
public interface IPublicMissionComponent
{
}
