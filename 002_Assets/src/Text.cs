// SKELETON
public class Text
{
}
