// SKELETON
public class Ckeb
{
}
