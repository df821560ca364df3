// SKELETON
public class TextDatabase
{
}
