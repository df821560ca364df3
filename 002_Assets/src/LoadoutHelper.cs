// SKELETON
public class LoadoutHelper
{
}
