// SKELETON
public class UIOnDeathEvent
{
}
