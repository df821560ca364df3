// SKELETON
public class DamageInfo
{
}
