// SKELETON
public class ScorebarWaveUpdateEvent
{
}
