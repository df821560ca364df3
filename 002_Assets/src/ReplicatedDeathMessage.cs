// SKELETON
public class ReplicatedDeathMessage
{
}
