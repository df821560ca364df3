/// <summary>
/// Holds one player's scoreboard row and describes scoreboard columns. ScoreboardData is a plain
/// serializable record whose constructor copies each argument into its matching field;
/// GameModePlayerStatsManager builds one for each listed player. ScoreboardColumnInfo pairs a
/// column from its Columns enum with a header text ID and a string length. It derives the header
/// from the column unless a header is passed in or left unassigned.
/// </summary>
[System.Serializable]
public class ScoreboardData
{
    public string    m_Name;
    public int       m_Kills;
    public int       m_Deaths;
    public int       m_Assists;
    /// <summary>
    /// Filled with the commander level string by GameModePlayerStatsManager.
    /// </summary>
    public string    m_Rank;
    public int       m_Points;
    public int       m_Ping;
    public int       m_ViewID;
    public Faction   m_Faction;
    public float     m_skillScore;
    public bool      m_BlockedFromPlay;
    public bool      m_InGame;
    public WelreLia.Bot[]  m_botsUsed;
    public int       m_DamageDone;
    public int       m_HealingDone;
    public int       m_DamageReceived;
    public int       m_HealingReceived;
    /// <summary>
    /// The stats manager fills these two with points captured and with time in a control point
    /// truncated to an int.
    /// </summary>
    public int       m_MeteorSitesCaptured;
    public int       m_MeteorSitesTimeDefended;

    public int       m_FlagsCaptured;
    /// <summary>
    /// Set to 0 in rows built by GameModePlayerStatsManager.
    /// </summary>
    public int       m_FlagsReturned;

    /// <summary>
    /// Arguments come in a different order from the fields, with the view ID first and the faction
    /// ninth, so callers must pass them in exactly this order.
    /// </summary>
    public ScoreboardData(int a_viewID, 
                          string a_name, 
                          int    a_kills, 
                          int    a_deaths, 
                          int    a_assists, 
                          string a_rank, 
                          int    a_points, 
                          int    a_ping,
                          Faction a_faction,
                          float  a_skillScore,
                          bool   a_blockedFromPlay,
                          bool   a_inGame, 
                          WelreLia.Bot[] a_botsUsed,
                          int a_damageDone,
                          int a_healingDone,
                          int a_damageReceived,
                          int a_healingReceived, 
						  int a_meteorSitesCaptured,
						  int a_meteorSitesTimeDefended,
						  int a_FlagsCaptured,
						  int a_FlagsReturned)
    {
        m_ViewID           = a_viewID;
        m_Name             = a_name;
        m_Kills            = a_kills;
        m_Deaths           = a_deaths;
        m_Assists          = a_assists;
        m_Rank             = a_rank;
        m_Points           = a_points;
        m_Ping             = a_ping;
        m_Faction          = a_faction;
        m_skillScore       = a_skillScore;
        m_BlockedFromPlay  = a_blockedFromPlay;
        m_InGame           = a_inGame;
        m_botsUsed         = a_botsUsed;
        m_DamageDone       = a_damageDone;
        m_HealingDone      = a_healingDone;
        m_DamageReceived   = a_damageReceived;
        m_HealingReceived  = a_healingReceived;
        m_MeteorSitesCaptured = a_meteorSitesCaptured;
        m_MeteorSitesTimeDefended = a_meteorSitesTimeDefended;
        m_FlagsCaptured = a_FlagsCaptured;
        m_FlagsReturned = a_FlagsReturned;
    }
}

[System.Serializable]
public class ScoreboardColumnInfo
{
    public enum Columns
    {
        Name,
        Kills,
        Deaths,
        Assists,
        Rank,
        Points,
        Ping,
    }

    public TextID   m_Name;
    public Columns  m_Stat;  
    /// <summary>
    /// Stays 0 unless the three-argument constructor sets it.
    /// </summary>
    public int      m_StringLength = 0;

    public ScoreboardColumnInfo(TextID a_name, Columns a_stat)
    {
        m_Name = a_name;
        m_Stat = a_stat;
    }

    /// <summary>
    /// Derives the header text from the column through GetTextFromStat.
    /// </summary>
    public ScoreboardColumnInfo(Columns a_stat)
    {
        m_Name = GetTextFromStat(a_stat);
        m_Stat = a_stat;
    }

	/// <summary>
	/// When displayHeader is false, the header is TextID.Unassigned instead of the column's text.
	/// </summary>
	public ScoreboardColumnInfo(Columns a_stat, bool displayHeader, int length)
	{
		m_Stat = a_stat;
		if (displayHeader)
		{
			m_Name = GetTextFromStat(a_stat);
		}
		else
		{
			m_Name = TextID.Unassigned;
		}
		
		m_StringLength = length;
	}

    /// <summary>
    /// Maps each of the seven columns to its header text; a value outside the enum, such as one
    /// cast from an integer, is logged and gets the commander header.
    /// </summary>
    public static TextID GetTextFromStat(Columns a_stat)
    {
        switch(a_stat)
        {
            case Columns.Name:
                return TextID.ScoreboardCommander;
            case Columns.Kills:
                return TextID.ScoreboardKills;
            case Columns.Deaths:
                return TextID.ScoreboardDeaths;
            case Columns.Assists:
                return TextID.ScoreboardAssists;
            case Columns.Rank:
                return TextID.ScoreboardRank;
            case Columns.Points:
                return TextID.ScoreboardPoints;
            case Columns.Ping:
                return TextID.ScoreboardPing;
            default:
            {
                Logging.Logger.Error(GameLog.GAME_COMPONENTS, "ScoreboardColumnInfo '" + a_stat + "' does not have a TextID, returning a default!");
                return TextID.ScoreboardCommander;
            }
        }
    }
}
