// SKELETON
public class Csk
{
}
