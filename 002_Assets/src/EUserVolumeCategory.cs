// SKELETON
public enum EUserVolumeCategory
{
}
