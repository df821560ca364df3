// SKELETON
public enum FabricCallBackType
{
}
