// SKELETON
public class LocalizationUtils
{
}
