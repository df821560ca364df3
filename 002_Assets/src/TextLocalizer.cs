// SKELETON
public class TextLocalizer
{
}
