// SKELETON
public class TUUIAnchorPixelOffset
{
}
