// SKELETON
namespace Game.Progression
{
    public enum ProgressionOwner
    {
    }
}
