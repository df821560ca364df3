// SKELETON
public class VorbisMath
{
}
