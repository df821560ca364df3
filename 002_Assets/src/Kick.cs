// SKELETON
public class Kick
{
}
