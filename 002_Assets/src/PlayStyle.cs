// SKELETON
public class PlayStyle
{
}
