// SKELETON
public enum Type_SoundInfo
{
}
