// SKELETON
public class InstallConsumable_EventData
{
}
