// SKELETON
public class ScoreBarWaveToggleEvent
{
}
