/*
 * Plays music and sting events when objective progress reaches configured targets. Initialise
 * stores the entries, registers Callback with the objective progress system for each entry's
 * objective and clears the triggered flags. Callback checks each entry against the reported value
 * and calls PlayMusic for matches, after which that entry never fires again. OnDestroy deregisters
 * the same listeners.
 */
using System;
using UnityEngine;
using WelreLia;
using ObjectiveProgress = Objectives;

[Serializable]
public class GameModeObjectiveMusicTrigger : uLink.MonoBehaviour
{
    private GameModeObjectiveMusic[] m_music;

    /// <summary>
    /// The index selects an entry of m_music, as set by Initialise.
    /// </summary>
    [RPC]
    public void PlayMusic(int a_index)
    {
        Logging.Logger.Info(GameLog.GAME_MODE, "GameModeObjectiveMusicTrigger: PlayMusic() called for objective UID " + UidUtils.GetFullUidName(m_music[a_index].m_objectiveUid));

        string musicName = m_music[a_index].m_musicName;

        if (!String.IsNullOrEmpty(musicName))
        {
            // The name "none", in any letter case, stops the current music instead of playing a
            // track.
            if (musicName.Equals("none", StringComparison.OrdinalIgnoreCase))
            {
                Logging.Logger.Info(GameLog.GAME_MODE, "objective music is set to None, stopping current music... ");
                AudioManager.StopMusic();
            }
            else
            {
                // If the music is random, manually get the current music to play from the RandomMusicSet
                if (musicName.StartsWith("random/", StringComparison.OrdinalIgnoreCase))
                {
                    // If the objective's music to play is a RandomMusicSet, we get the name of that set
                    string randomMusicSet = musicName.Substring(musicName.IndexOf("/") + 1);

                    // For "random/Set1" the set name is "Set1"; a zero uid leaves musicName
                    // unchanged, so the whole "random/..." text is passed to PlayMusic.
                    int uid = UidUtils.GetUidValueFromName(typeof(RandomMusicSet), randomMusicSet);

                    if (uid != 0)
                    {
                        // User the level's MusicManager to find the randomMusic.
                        var musicManagers = FindObjectsOfType(typeof(MusicManager));
                        // Only the first MusicManager found is asked; with none in the scene
                        // musicName also stays unchanged.
                        if (musicManagers.Length > 0)
                        {
                            Music randomMusic = ((MusicManager)musicManagers[0]).GetRandomMusic((RandomMusicSet)uid);
                            // The chosen Music value is turned back into a playable name by
                            // prefixing "Music_" to its uid name.
                            musicName = "Music_" + UidUtils.GetUidName((int)randomMusic);
                        }
                    }   
                }
                
                Logging.Logger.Info(GameLog.GAME_MODE, "objective music playing " + musicName);
                AudioManager.PlayMusic(musicName);
            }
        }
        
        // The sting is posted on its own, whether or not a music name was set.
        string stingAudioName = m_music[a_index].m_stingAudioName;

        if (!String.IsNullOrEmpty(stingAudioName))
        {
            Logging.Logger.Info(GameLog.GAME_MODE, "objective music posting a sting event: " + stingAudioName);
            AudioManager.PostEvent(stingAudioName);
        }
    }

    public void Initialise(GameModeObjectiveMusic[] a_music)
    {
        m_music = a_music;

        foreach (GameModeObjectiveMusic music in m_music)
        {
            // Each entry registers with its own target value, and the flag reset lets reused
            // entries fire again.
            ObjectiveProgress.RegisterListener(music.m_objectiveUid, Callback, music.m_targetValue);

            // Make sure we haven't loaded in already having triggered
            music.HasTriggered = false;
        }
    }

    /// <summary>
    /// Every entry is checked, since several entries may listen to the same objective; setting
    /// HasTriggered after PlayMusic makes ShouldTrigger return false on later calls.
    /// </summary>
    public void Callback(int a_objectiveUid, int a_value)
    {
        for (int index = 0; index < m_music.Length; index++)
        {
            if (m_music[index].m_objectiveUid == a_objectiveUid && m_music[index].ShouldTrigger(a_value))
            {
                Logging.Logger.Info(GameLog.GAME_MODE, "GameModeObjectiveMusicTrigger: triggering objective UID 0x"+a_objectiveUid.ToString("x")+" with value "+a_value);
                PlayMusic(index);

                // Never activate again
                m_music[index].HasTriggered = true;
            }
        }
    }

    /// <summary>
    /// Removes the same Callback registrations that Initialise added for each entry.
    /// </summary>
    public virtual void OnDestroy()
    {
        foreach (GameModeObjectiveMusic music in m_music)
            ObjectiveProgress.DeRegisterListener(music.m_objectiveUid, Callback);
    }
}
