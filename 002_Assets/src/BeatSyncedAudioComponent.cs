/*
 * Delays a Fabric component's playback so it starts in time with the music's beat. Playing moves
 * the component from NONE to QUEUED and hands it to BeatSyncedManager, which calls
 * StartQueuedAtTime with a DSP start time and so moves it to SCHEDULED. If the manager declines,
 * the component drops back to NONE. Stopping or finishing goes through OnComponentFinished, which
 * tells the manager and resets the state to NONE.
 */
using UnityEngine;

[AddComponentMenu("Fabric/Components/BeatSyncedAudioComponent")]
[RequireComponent(typeof(Fabric.EventListener))]
public class BeatSyncedAudioComponent : Fabric.FabricComponent
{
	protected override void OnInitialise(bool missingOnly = false)
	{
		base.OnInitialise(missingOnly);
	}

	protected override void FinishPlaying(ComponentInstance instance, double dspFadeInTimeRemaining)
	{
		OnComponentFinished(instance, dspFadeInTimeRemaining);
		base.FinishPlaying(instance, dspFadeInTimeRemaining);
	}

	internal override void PlayInternal(ComponentInstance instance, float fadeInTime, float fadeInCurve, bool playImmediately)
	{
		// A play request while the component is already queued or scheduled is ignored.
		if (status == PlayStatus.NONE)
		{
			status = PlayStatus.QUEUED;
			queuedFadeInTime = fadeInTime;
			queuedFadeInCurve = fadeInCurve;
			queuedInstance = instance;
			// The fade values and instance are stored first because, on success, the manager calls
			// StartQueuedAtTime before this call returns.
			if (!RegistrySingleton<BeatSyncedManager>.instance.QueueBeatSyncedAudio(this))
			{
				status = PlayStatus.NONE;
				queuedInstance = null;
			}
			else
			{
				queuedInstance._componentStatus = Fabric.ComponentStatus.Playing;
			}
		}
	}

	internal override void StopInternal(ComponentInstance instance, bool immediate, float fadeOutTime, float fadeOutCurve, double dspTimeOffset = 0)
	{
		if (status == PlayStatus.QUEUED)
		{
			// Nothing has started yet, so the manager is told and the state resets at once. A stop
			// while NONE does nothing.
			OnComponentFinished(instance);
		}
		else if (status == PlayStatus.SCHEDULED)
		{
			base.StopInternal(instance, immediate, fadeOutTime, fadeOutCurve);
			if (immediate)
			{
				OnComponentFinished(instance);
			}
		}
	}

	public bool StartQueuedAtTime(double dspTime)
	{
		if (status == PlayStatus.QUEUED)
		{
			status = PlayStatus.SCHEDULED;
			queuedInstance._playScheduled = dspTime;
			base.PlayInternal(queuedInstance, queuedFadeInTime, queuedFadeInCurve, false);
			return true;
		}
		return false;
	}

	public int QueuedPriority()
	{
		if (queuedInstance != null)
		{
			return Priority;
		}
		return 0;
	}

	void OnComponentFinished(ComponentInstance instance, double dspFadeRemaining = 0.0)
	{
		RegistrySingleton<BeatSyncedManager>.instance.OnAudioFinishing(this, dspFadeRemaining);
		queuedInstance = null;
		status = PlayStatus.NONE;
	}

	enum PlayStatus
	{
		NONE,
		QUEUED,
		SCHEDULED
	}
	float queuedFadeInTime;
	float queuedFadeInCurve;
	ComponentInstance queuedInstance;
	PlayStatus status = PlayStatus.NONE;
}
