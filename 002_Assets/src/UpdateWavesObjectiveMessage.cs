// SKELETON
public class UpdateWavesObjectiveMessage
{
}
