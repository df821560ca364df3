// SKELETON
public enum OffenceType
{
}
