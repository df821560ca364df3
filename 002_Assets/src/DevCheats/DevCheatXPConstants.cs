/*
 * Fixed bounds on how many parameters each XP cheat command takes, plus the option strings those
 * commands recognise. Each command has a minimum and maximum pair. Begin and end session are
 * pinned to exactly one parameter, and show session to none.
 */
using UnityEngine;
using uLink;
using WelreLia;
using Jboy;

namespace DevCheats
{
  public static class DevCheatXPConstants
  {
    /// <summary>
    /// Where the minimum equals the maximum, as in the session pairs, only a single count lies in
    /// range.
    /// </summary>
    public const int MinParamCountCommandGiveXP = 2;
    public const int MaxParamCountCommandGiveXP = 3;
    public const int MinParamCountCommandSetLevel = 2;
    public const int MaxParamCountCommandSetLevel = 4;
    public const int MinParamCountCommandBeginSession = 1;
    public const int MaxParamCountCommandBeginSession = 1;
    public const int MinParamCountCommandEndSession = 1;
    public const int MaxParamCountCommandEndSession = 1;
    public const int MinParamCountCommandShowSession = 0;
    public const int MaxParamCountCommandShowSession = 0;
    /// <summary>
    /// This dash is the prefix shared by each of the five option strings below.
    /// </summary>
    public const string OptionIdentifier = "-";
    public const string ParamCommander = "-c";
    public const string ParamBot = "-b";
    public const string ParamCommanderAndBot = "-cb";
    public const string ParamAlmost = "-a";
    public const string ParamUseSession = "-s";
  }
}
