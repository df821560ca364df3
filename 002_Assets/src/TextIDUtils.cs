// SKELETON
public class TextIDUtils
{
}
