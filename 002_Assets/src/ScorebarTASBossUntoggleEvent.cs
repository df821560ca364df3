// SKELETON
public class ScorebarTASBossUntoggleEvent
{
}
