// SKELETON
public class TextUtility
{
}
