// SKELETON
public class GameEvent
{
}
