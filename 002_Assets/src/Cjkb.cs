// SKELETON
public class Cjkb
{
}
