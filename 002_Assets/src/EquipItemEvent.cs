// SKELETON
public class EquipItemEvent
{
}
