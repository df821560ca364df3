// SKELETON
public class ScorebarWaveUntoggleEvent
{
}
