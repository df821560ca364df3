// SKELETON
public class TextCatalogue
{
}
