// SKELETON
public class FabricConfigNote : System.Attribute
{
}
