global using ProgressionDataOwner = Game.Progression.ProgressionOwner;
namespace Game.Progression
{
    /// <summary>Whose progression data a record holds: the commander's or a bot's.</summary>
    public enum ProgressionOwner
    {
        Commander,
        Bot,
    }

    public static class ProgressionOwnerExtensions
    {
        public static string GetFullUidName(this ProgressionOwner owner)
        {
            return "ProgressionOwner." + owner;
        }
    }
}
