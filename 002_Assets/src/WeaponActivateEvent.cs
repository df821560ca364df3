// SKELETON
public class WeaponActivateEvent
{
}
