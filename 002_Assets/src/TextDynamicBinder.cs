// SKELETON
public class TextDynamicBinder
{
}
