/*
 * Keeps one current beat-synced component and decides when a newly queued one starts.
 */
using UnityEngine;
using System.Linq;

public class BeatSyncedManager: RegistrySingleton<BeatSyncedManager>
{
	public bool QueueBeatSyncedAudio(BeatSyncedAudioComponent comp)
	{
		// A newcomer replaces the current component only if its priority is higher. If nothing is
		// playing, it starts at the next beat; otherwise it starts at once, and the old component
		// is stopped before currentAudio is reassigned.
		if (currentAudio == null || (currentAudio.QueuedPriority() < comp.QueuedPriority()))
		{
			double startTime = AudioSettings.dspTime;
			if (currentAudio == null || !(currentAudio.currentInstances.Any(c => currentAudio.IsPlaying(c))))
			{
				startTime += TimeToNextBeat();
			}

			if (currentAudio)
			{
				currentAudio.Stop(null, true);
			}
			currentAudio = comp;
			currentAudio.StartQueuedAtTime(startTime);

			return true;
		}
		return false;
	}

	public void OnAudioFinishing(BeatSyncedAudioComponent comp, double dspFadeTime)
	{
		if (comp == currentAudio)
		{
			currentAudio = null;
		}
	}

	double TimeToNextBeat()
	{
		LayeredAudioComponent layeredMusic = AudioManager.CurrentLayeredMusic();
		double time = 0.0;
		if (layeredMusic)
		{
			time = layeredMusic.TimeToNextBeat();
		}

		return time;
	}

	BeatSyncedAudioComponent currentAudio;
}
