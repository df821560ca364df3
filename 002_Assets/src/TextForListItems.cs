// SKELETON
public class TextForListItems
{
}
