// SKELETON
public class ScorebarObjectiveValueUpdatedEvent
{
}
