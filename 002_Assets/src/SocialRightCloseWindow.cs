// SKELETON
public class SocialRightCloseWindow
{
}
