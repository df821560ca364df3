// SKELETON
public class DeathEvent
{
}
