// SKELETON
public class GroundDefinition
{
}
