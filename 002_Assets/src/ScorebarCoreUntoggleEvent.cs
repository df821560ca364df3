// SKELETON
public class ScorebarCoreUntoggleEvent
{
}
