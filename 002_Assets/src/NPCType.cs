// SKELETON
public enum NPCType
{
}
