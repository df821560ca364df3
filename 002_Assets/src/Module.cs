// SKELETON
public class Module
{
}
