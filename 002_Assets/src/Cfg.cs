// SKELETON
public class Cfg
{
}
