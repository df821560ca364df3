// SKELETON
public class Cwi : System.Attribute
{
}
