// SKELETON
public class ShieldManager
{
}
