// SKELETON
public class LocalPlayerState
{
}
