/*
 * Asset listing which result-screen columns appear. Each entry pairs a statistic from Column with
 * a localized header TextID and an icon string.
 */
using System.Collections.Generic;
using UnityEngine;
public class GameModeResultScreenColumn : ScriptableObject
{
    public List<ResultScreenColumnData> columnData;
    public enum Column
    {
        kills,
        assists,
        deaths,
        skillscore,
        score,
        damagedone,
        healingdone,
        damagereceived,
        healingreceived,
        meteorsitescaptured,
        meteorsitestimedefended,
        flagscaptured,
        flagsreturned
    }
    [System.Serializable]
    public class ResultScreenColumnData
    {
        public Column column;
        public TextID columnName;
        public string columnIcon;
    }
}
