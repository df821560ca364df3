// SKELETON
namespace Game.Progression.LevellingData
{
    public class LevellingData
    {
    }
}
