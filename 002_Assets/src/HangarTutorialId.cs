// SKELETON
public enum HangarTutorialId
{
}
