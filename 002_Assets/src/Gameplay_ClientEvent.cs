// SKELETON
public class Gameplay_ClientEvent
{
}
