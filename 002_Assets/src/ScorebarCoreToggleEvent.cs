// SKELETON
public class ScorebarCoreToggleEvent
{
}
