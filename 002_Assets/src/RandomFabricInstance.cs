using Fabric;

/// <summary>One play of a RandomPreloadableAudioComponent: the child it picked, or null.</summary>
public class RandomFabricInstance : ComponentInstance
{
	public FabricComponent _selectedComponent = null;
}
