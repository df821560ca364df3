// SKELETON
public class WeaponHelper
{
}
