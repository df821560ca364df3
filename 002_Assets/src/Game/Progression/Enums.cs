/*
 * IdStatusType values combine bits, so CommanderAndBot (3) is Commander (1) OR Bot (2).
 * ProgressionRecipient is a global alias for it.
 */
global using ProgressionRecipient = Game.Progression.IdStatusType;
namespace Game.Progression
{
    public enum IdTuningType
    {
        None = 0,
        Commander = 1,
        Bot = 2,
    }

    public enum IdStatusType
    {
        None = 0,
        Commander = 1,
        Bot = 2,
        CommanderAndBot = 3,
    }
}
