// SKELETON
public class DeathInfo
{
}
