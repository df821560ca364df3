// SKELETON
public enum TransformationTiers
{
}
