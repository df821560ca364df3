// SKELETON
public class OpenScoreboardEvent
{
}
