/// <summary>A piece of occlusion data generation work handed to OcclusionGenerator.AddJob.</summary>
public class OcclusionJob
{
}
