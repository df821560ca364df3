/*
 * Award data for a medal, adding a minor or major rank and the game mode it belongs to, with All
 * equal to 0.
 */
using System;

[Serializable]
public class MedalData : AwardData 
{
    public MedalType m_Type;
    public ForGameMode m_ForGameMode;

    public enum MedalType
    {
        Minor,
        Major,
    }

    public enum ForGameMode 
    {
        All = 0,
        TDM,
        CTF,
        KotH,
        Defence
    }

}
