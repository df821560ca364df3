// SKELETON
public class Localizer
{
}
