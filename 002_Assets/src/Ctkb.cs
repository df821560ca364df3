// SKELETON
public class Ctkb
{
}
