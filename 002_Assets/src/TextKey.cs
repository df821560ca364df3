// SKELETON
public class TextKey
{
}
