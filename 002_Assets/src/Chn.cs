// SKELETON
public class Chn
{
}
