// SKELETON
public class LocalizedInputText
{
}
