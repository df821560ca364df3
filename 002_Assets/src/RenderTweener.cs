// SKELETON
public class RenderTweener
{
}
