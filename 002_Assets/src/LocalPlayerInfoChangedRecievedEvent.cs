// SKELETON
public class LocalPlayerInfoChangedRecievedEvent
{
}
