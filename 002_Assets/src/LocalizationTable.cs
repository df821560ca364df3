// SKELETON
public class LocalizationTable
{
}
