// SKELETON
public enum UIDataStoreBundleTypes
{
}
