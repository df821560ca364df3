// SKELETON
public class ScorebarTASBossToggleEvent
{
}
