// SKELETON
public class HeadquartersResultEvent
{
}
