// SKELETON
public class UINText
{
}
