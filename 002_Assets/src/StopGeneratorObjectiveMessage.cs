// SKELETON
public class StopGeneratorObjectiveMessage
{
}
