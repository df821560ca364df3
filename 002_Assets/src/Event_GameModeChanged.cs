// SKELETON
public class Event_GameModeChanged
{
}
