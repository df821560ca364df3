// SKELETON
namespace Game.Progression
{
    public class ProgressionConfig
    {
    }
}
