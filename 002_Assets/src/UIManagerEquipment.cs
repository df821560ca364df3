// SKELETON
public class UIManagerEquipment
{
}
