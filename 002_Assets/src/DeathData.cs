// SKELETON
public class DeathData
{
}
