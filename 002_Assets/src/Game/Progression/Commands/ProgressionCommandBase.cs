/*
 * Parses the text arguments of progression console commands for subclasses. The constructor fills
 * the recipient flag list that GetRecipientParam checks, and GetRecipientValue turns a found flag
 * into a ProgressionRecipient. The Contains helpers look for the "-a" and "-s" switches, and
 * GetNonOptionParam picks the first bare value. The syntax getters return an empty string, and the
 * RetrieveCommandInfo methods set their outputs to defaults and return false.
 */
using System.Collections.Generic;
using Game.Commands;
using Game.Progression;
using Logging;

namespace Game.Progression.Commands
{
    public abstract class ProgressionCommandBase : Command
    {
        /// <summary>
        /// Sentinels that the RetrieveCommandInfo methods put in their xp and level outputs, kept
        /// apart from zero so zero can still be a real amount.
        /// </summary>
        protected const int InvalidXPValue     = -1;
        protected const int InvalidLevelValue  = -1;
        /// <summary>
        /// Flags that GetRecipientParam accepts; the match is exact and case-sensitive, so "-C" is
        /// not found here even though GetRecipientValue would accept it.
        /// </summary>
        private List<string> m_recipientOptions;

        protected ProgressionCommandBase()
        {
            m_recipientOptions = new List<string>();
            m_recipientOptions.Add("-c");
            m_recipientOptions.Add("-b");
            m_recipientOptions.Add("-cb");
        }

        protected string GetCommandSyntaxGiveXP(CommandSource source = CommandSource.Server)
        {   
            return string.Empty;
        }

        protected string GetCommandSyntaxSetLevel(CommandSource source = CommandSource.Server)
        {     
            return string.Empty;
        }

        protected string GetCommandSyntaxBeginSession(CommandSource source = CommandSource.Server)
        {
            return string.Empty;
        }

        protected string GetCommandSyntaxEndSession(CommandSource source = CommandSource.Server)
        {
            return string.Empty;
        }

        protected string GetCommandSyntaxShowSession(CommandSource source = CommandSource.Server)
        {
            return string.Empty;
        }

        /// <summary>
        /// Maps a flag to a recipient, ignoring case: "-CB" is lowered to "-cb" and yields
        /// CommanderAndBot. Any other text gives None and false, and a null option throws on
        /// ToLower.
        /// </summary>
        protected bool GetRecipientValue(string option, out ProgressionRecipient recipient)
        {
            bool found = false;
            string lowered = option.ToLower();

            if (lowered == "-c".ToLower()) {
                recipient = ProgressionRecipient.Commander;
                found = true;
            } else if (lowered == "-b".ToLower()) {
                recipient = ProgressionRecipient.Bot;
                found = true;
            } else if (lowered == "-cb".ToLower()) {
                recipient = ProgressionRecipient.CommanderAndBot;
                found = true;
            } else {
                recipient = ProgressionRecipient.None;
                found = false;
            }

            return found;
        }

        /// <summary>
        /// Returns the first parameter that is one of the three recipient flags, so ["-b", "-c"]
        /// yields "-b". With no match the output is an empty string and the result is false.
        /// </summary>
        protected bool GetRecipientParam(List<string> parameters, out string recipientParam)
        {
            bool found = false;
            recipientParam = string.Empty;

            foreach (string param in parameters) {
                if (param.StartsWith("-") && m_recipientOptions.Contains(param)) {
                    found = true;
                    recipientParam = param;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// True when any parameter is exactly "-a"; "-A" and "-all" do not count.
        /// </summary>
        protected bool ContainsAlmostParam(List<string> parameters)
        {
            bool found = false;

            foreach (string param in parameters) {
                if (param.StartsWith("-") && param == "-a") {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Same exact, case-sensitive scan as ContainsAlmostParam, but for "-s".
        /// </summary>
        protected bool ContainsUseSessionParam(List<string> parameters)
        {
            bool found = false;

            foreach (string param in parameters) {
                if (param.StartsWith("-") && param == "-s") {
                    found = true;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Takes the first parameter that does not start with a dash, so ["-c", "250", "7"] gives
        /// "250". A negative number such as "-5" counts as an option and is skipped.
        /// </summary>
        protected bool GetNonOptionParam(List<string> parameters, out string value)
        {
            bool found = false;
            value = string.Empty;

            foreach (string param in parameters) {
                if (!param.StartsWith("-")) {
                    found = true;
                    value = param;
                    break;
                }
            }

            return found;
        }

        /// <summary>
        /// Sets every output to its default (None recipient, InvalidXPValue, no session, empty
        /// error) and reports failure.
        /// </summary>
        protected bool RetrieveCommandInfoGiveXP(List<string> parameters, out ProgressionRecipient recipient, out int xp, out bool useSession, out string error)
        {
            error = string.Empty;
            recipient = ProgressionRecipient.None;
            xp = InvalidXPValue;
            useSession = false;

            return false;
        }

        /// <summary>
        /// Same defaults as the XP version, with InvalidLevelValue and almost set to false.
        /// </summary>
        protected bool RetrieveCommandInfoSetLevel(List<string> parameters, out ProgressionRecipient recipient, out int level, out bool almost, out bool useSession, out string error)
        {
            error = string.Empty;
            recipient = ProgressionRecipient.None;
            level = InvalidLevelValue;
            almost = false;
            useSession = false;

            return false;
        }

        /// <summary>
        /// The session variants reset only the recipient and error before returning false.
        /// </summary>
        protected bool RetrieveCommandInfoBeginSession(List<string> parameters, out ProgressionRecipient recipient, out string error)
        {
            error = string.Empty;
            recipient = ProgressionRecipient.None;

            return false;
        }

        protected bool RetrieveCommandInfoEndSession(List<string> parameters, out ProgressionRecipient recipient, out string error)
        {
            error = string.Empty;
            recipient = ProgressionRecipient.None;

            return false;
        }

        protected bool RetrieveCommandInfoShowSession(List<string> parameters, out ProgressionRecipient recipient, out string error)
        {
            error = string.Empty;
            recipient = ProgressionRecipient.None;

            return false;
        }
    }
}
