// SKELETON
public class ScorebarBossUntoggleEvent
{
}
