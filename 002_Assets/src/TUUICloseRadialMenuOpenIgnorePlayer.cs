// SKELETON
public class TUUICloseRadialMenuOpenIgnorePlayer
{
}
