// SKELETON
public class UIWeaponActivationEvent
{
}
