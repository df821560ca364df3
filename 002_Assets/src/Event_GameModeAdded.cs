// SKELETON
public class Event_GameModeAdded
{
}
