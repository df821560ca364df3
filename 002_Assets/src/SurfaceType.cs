// SKELETON
public enum SurfaceType
{
}
