// SKELETON
public class LevellingData
{
}
