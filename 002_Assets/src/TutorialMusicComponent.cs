/*
 * Plays or stops music, posts an optional audio sting, and then completes immediately. m_stopMusic
 * wins over m_musicName, so setting both only stops the music.
 */
using UnityEngine;

using Logging;

public class TutorialMusicComponent : TutorialActionComponent
{
    public string m_musicName;
	public string m_stingAudioName;
	public bool m_stopMusic;

    public override void DoActions(GameObject a, params object[] data)
    {
        PlayMusic();
        SetComplete(a);
    }

    public void PlayMusic()
    {
		if (m_stopMusic)
		{
			AudioManager.StopMusic();
		}
		else if (!StringUtils.IsNullOrWhiteSpace(m_musicName))
		{
            Logger.Info(GameLog.TUTORIAL, $"playing music {m_musicName} from {gameObject}", this);
            AudioManager.PlayMusic(m_musicName);
        }

        // The sting is posted whichever music branch ran, including none.
        if (!StringUtils.IsNullOrWhiteSpace(m_stingAudioName))
        {
			Logger.Info(GameLog.TUTORIAL, $"posting audio sting {m_stingAudioName} from {gameObject}", this);
			AudioManager.PostEvent(m_stingAudioName, null);
        }
    }
}
