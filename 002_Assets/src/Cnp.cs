// SKELETON
public class Cnp
{
}
