// SKELETON
public class ScorebarBossToggleEvent
{
}
