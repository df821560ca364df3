// SKELETON
public class WeaponUtils
{
}
