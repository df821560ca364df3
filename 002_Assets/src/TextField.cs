// SKELETON
public class TextField
{
}
