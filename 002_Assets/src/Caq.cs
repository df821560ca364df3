// SKELETON
public class Caq
{
}
