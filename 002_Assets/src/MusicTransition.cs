// SKELETON
public class MusicTransition
{
}
