// SKELETON
public class GameOverEvent
{
}
