/// <summary>The volume slider a sound follows.</summary>
public enum EUserVolumeCategory
{
    Master,
    Music,
    Effects,
    Voice,
}
