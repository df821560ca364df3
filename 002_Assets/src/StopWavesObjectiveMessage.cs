// SKELETON
public class StopWavesObjectiveMessage
{
}
