// SKELETON
public class Synced
{
}
