/*
 * Plays music as an optional intro, a looping stage made of parallel layers, and an optional
 * outro. All loop layers play together, with inactive ones held silent. Requested changes wait in
 * _nextLayers until a sync point from _bpmSyncData, which Update detects by polling the first
 * layer's playback time; they are then faded in or out and copied to _activeLayers. The end of the
 * intro starts the loop, and a non-immediate stop waits for a sync point before the outro.
 * TimeToNextBeat gives BeatSyncedManager the same timing.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

[AddComponentMenu("Fabric/Components/LayeredAudioComponent")]
public class LayeredAudioComponent : Fabric.FabricComponent
{

	public enum Stage
    {
        Intro  = 0,
        Loop   = 1,
        Outro  = 2,
        NumStages = 3
    };


	/// <summary>
	/// Our intro / loop / outro audio stage components.
	/// </summary>
	public Fabric.FabricComponent[] _stages = new Fabric.FabricComponent[(int)Stage.NumStages];

	/// <summary>
	/// Supplies sync points in milliseconds of track time. Without it no sync point is ever
	/// pending, so layer changes apply at once.
	/// </summary>
	public AudioBpmSyncData _bpmSyncData;

	protected override void OnInitialise(bool missingOnly = false)
	{
		base.OnInitialise(missingOnly);
		InitialiseLayeredComponent();
	}

	/// <summary>
	/// Must run before play or any layer call. It sizes both bit arrays from the loop stage's
	/// children and takes child 0 as the reference for track time, clip length and looping.
	/// </summary>
	public void InitialiseLayeredComponent()
	{
		// Loops must be Layered AudioComponent with 1+ child components.
		_layerComponents = _stages[1].GetChildComponents();

		_numLayers = _layerComponents.Length;
		_activeLayers = new BitArray(_numLayers);
		_nextLayers = new BitArray(_numLayers);
		_firstLayerComponent = (AudioComponent)_layerComponents[0];
	}

	internal override void PlayInternal(ComponentInstance instance, float fadeInTime, float fadeInCurve, bool playImmediately)
	{
		base.PlayInternal(instance, fadeInTime, fadeInCurve, true);
		if (_numLayers == 0)
		{
			return;
		}

		_activeLayers.SetAll(false);
		_nextLayers.SetAll(false);
		if (_initialLayers != null)
		{
			for (int layerIndex = 0; layerIndex < _initialLayers.Length; layerIndex++)
			{
				_nextLayers[layerIndex] = _initialLayers[layerIndex];
			}
		}
		else
		{
			// No initial layers specified - set base layer to be active.
			_nextLayers[0] = true;
		}

		// Children inherit the root instance's scheduled DSP time, so the first stage starts when
		// the root does.
		instance._playScheduled = instance.rootInstance._playScheduled;
		if (_stages[(int)Stage.Intro] != null)
		{
			PlayStage(instance, LayeredAudioComponent.Stage.Intro);
		}
		else
		{
			PlayStage(instance, LayeredAudioComponent.Stage.Loop);
		}

		_waitToStop = false;
		_trackTime = 0;
		FindNextSyncPoint(0, out _nextSyncedTimeMs, out _nextSyncAfterLoop);
	}

	/// <summary>
	/// Call after initialisation, because the array is sized from _numLayers. Unknown names are
	/// logged and skipped, each call replaces any earlier set, and the set takes effect on the next
	/// PlayInternal.
	/// </summary>
	public void SetInitialLayers(List<string> initialLayerNames)
	{
		_initialLayers = new BitArray(_numLayers);
		int index;
		foreach (string layerName in initialLayerNames)
		{
			if (!GetLayerIndex(layerName, out index))
			{
				Debug.LogError("Requested initial audio layer name '" + layerName + "' does not exist in object '" + gameObject.name + "'!");
				continue;
			}

			_initialLayers[index] = true;
		}
	}

	public void SwitchLayersSynced(string layerName)
	{
		int index = 0;
		if (!GetLayerIndex(layerName, out index))
		{
			Debug.LogError("Requested audio layer name '" + layerName + "' does not exist in object '" + gameObject.name + "'!");
		}
		else
		{
			SwitchLayersSynced(index);
		}
	}

	/// <summary>
	/// Requests exactly one layer and drops all the others. With no sync point pending the change
	/// applies at once; otherwise UpdateStageLoop applies it at the next sync point.
	/// </summary>
	public void SwitchLayersSynced(int index)
	{
		_nextLayers.SetAll(false);
		_nextLayers.Set(index, true);

		if (_nextSyncedTimeMs == -1)
		{
			foreach (ComponentInstance instance in currentInstances)
			{
				TriggerLayerChanges(instance);
			}
		}
	}

	public void SetLayerActiveSynced(string layerName, bool active)
	{
		int index = 0;
		if (!GetLayerIndex(layerName, out index))
		{
			Debug.LogError("Requested audio layer name '" + layerName + "' does not exist in object '" + gameObject.name + "'!");
		}
		else
		{
			SetLayerActiveSynced(index, active);
		}
	}

	public void SetLayerActiveSynced(int index, bool active)
	{
		if (_nextLayers[index] == active)
		{
			return;
		}

		_nextLayers[index] = active;

		if (_nextSyncedTimeMs == -1)
		{
			foreach (ComponentInstance instance in currentInstances)
			{
				TriggerLayerChange(instance, index);
			}
		}
	}

	public bool IsLayerActive(int index)
	{
		if (_activeLayers != null)
		{
			return _activeLayers[index];
		}
		return false;
	}

	public bool IsLayerRequested(int index)
	{
		if (_nextLayers != null)
		{
			return _nextLayers[index];
		}
		return false;
	}

	public Fabric.FabricComponent[] GetLayerComponents()
	{
		return _layerComponents;
	}

	/// <summary>
	/// Gives the seconds until the next sync point, or 0 outside the loop stage or with none
	/// pending. Example: an 8 s clip at 7.5 s, with the next point 0.25 s into the next pass, gives
	/// 8 − 7.5 + 0.25 = 0.75.
	/// </summary>
	public double TimeToNextBeat()
	{
		if (_bpmSyncData == null)
		{
			return 0.0;
		}

		double timeToBeat = 0.0;
		if (_activeStage == Stage.Loop)
		{
			if (_nextSyncedTimeMs >= 0)
			{
				float nextSyncTime = ((float)_nextSyncedTimeMs) / 1000.0f;
				if (_nextSyncAfterLoop)
				{
					// Next beat is after the end of the artificial (playlist) 'two track' loop.
					timeToBeat =  _firstLayerComponent.AudioClip.length - _trackTime + nextSyncTime;
				}
				else
				{
					timeToBeat =  nextSyncTime - _trackTime;
				}
			}
		}

		return timeToBeat;
	}

	protected void Update()
	{
		if (_activeStage == LayeredAudioComponent.Stage.Loop)
		{
			foreach (ComponentInstance instance in currentInstances)
			{
				UpdateStageLoop(instance);
			}
		}
	}

	protected void UpdateStageLoop(ComponentInstance instance)
	{
		ComponentInstance loopInstance = GetChildInstance(instance, _stages[(int)Stage.Loop], true);
		AudioComponentInstance firstLayerInstance = (AudioComponentInstance)_stages[(int)Stage.Loop].GetChildInstance(loopInstance, _firstLayerComponent, true);

		// This is still the previous frame's time, because it is read before _trackTime is
		// refreshed below.
		int curTrackTimeMs = (int)(_trackTime * 1000.0f);
		_trackTime = firstLayerInstance._audioSource.time;

		if (_nextSyncedTimeMs >= 0)
		{
			// A 20 ms look-ahead lets a change fire just before its sync point rather than after
			// it. On a looping clip, a look-ahead past the end wraps back to the start.
			int curTrackTimeMsNoLag = (int)(_trackTime * 1000.0f) + 20;
			if (_firstLayerComponent.Loop)
			{
				int clipTime = (int)(firstLayerInstance._audioSource.clip.length * 1000.0f);
				if (curTrackTimeMsNoLag >= clipTime)
				{
					curTrackTimeMsNoLag -= clipTime;
				}
			}

			bool hitSyncpoint = false;
			// A look-ahead smaller than last frame's time means playback wrapped. Example: a 4000
			// ms clip, last time 3970, now 3990 + 20 = 4010, which wraps to 10. A point after the
			// loop at 0 is hit, and a pending point beyond 3970 is hit too.
			bool isIntraLoopJump = curTrackTimeMsNoLag < curTrackTimeMs;
			if (isIntraLoopJump)
			{
				// Denotes the time when the loop returns to 0ms (the trackTime is always relative in this way)
				if (_nextSyncAfterLoop)
				{
					hitSyncpoint = (0 <= _nextSyncedTimeMs) && (_nextSyncedTimeMs <= curTrackTimeMsNoLag);
				}
				else
				{
					hitSyncpoint = (curTrackTimeMs < _nextSyncedTimeMs);
				}

				_nextSyncAfterLoop = false;
			}
			else
			{
				// Without a wrap, the point must lie after the previous time and no later than the
				// look-ahead: moving from 1950 to 2010 ms hits a point at 2000.
				hitSyncpoint =
					!_nextSyncAfterLoop &&
					(curTrackTimeMs < _nextSyncedTimeMs) &&
					(_nextSyncedTimeMs <= curTrackTimeMsNoLag);
			}

			if (hitSyncpoint)
			{
				TriggerLayerChanges(instance);
				FindNextSyncPoint(curTrackTimeMsNoLag, out _nextSyncedTimeMs, out _nextSyncAfterLoop);
			}
		}
	}

	protected void TriggerLayerChanges(ComponentInstance instance)
	{
		// A pending stop is carried out here instead of layer changes: every layer stops and the
		// outro plays.
		if (_waitToStop)
		{
			ComponentInstance loopInstance = GetChildInstance(instance, _stages[(int)Stage.Loop], true);
			for (int layerIndex = 0; layerIndex < _layerComponents.Length; ++layerIndex)
			{
				_layerComponents[layerIndex].StopInternal(_stages[(int)Stage.Loop].GetChildInstance(loopInstance, _layerComponents[layerIndex], true), false, 0.0f, 0.5f);
			}
			_waitToStop = false;

			PlayStage(instance, LayeredAudioComponent.Stage.Outro);
		}
		else
		{
			for (int layerIndex = 0; layerIndex < _activeLayers.Length; ++layerIndex)
			{
				if (_activeLayers[layerIndex] != _nextLayers[layerIndex])
				{
					TriggerLayerChange(instance, layerIndex);
				}
			}
		}
	}

	/// <summary>
	/// Copies the requested state into the active set and fades the layer's instance. Volume is set
	/// to 1 before a fade in because PlayStage started inactive layers at volume 0; a fade out
	/// leaves Volume unchanged.
	/// </summary>
	protected void TriggerLayerChange(ComponentInstance instance, int layerIndex)
	{
		_activeLayers[layerIndex] = _nextLayers[layerIndex];
		AudioComponent layer = (AudioComponent)_layerComponents[layerIndex];
		ComponentInstance loopInstance = GetChildInstance(instance, _stages[(int)Stage.Loop], true);
		AudioComponentInstance layerInstance = (AudioComponentInstance)_stages[(int)Stage.Loop].GetChildInstance(loopInstance, layer, true);
		if (_nextLayers[layerIndex])
		{
			layer.Volume = 1.0f;
			layerInstance._fadeParameter.SetTarget(Fabric.FabricTimer.Get(), 1.0f, layer.FadeInTime, layer.FadeInCurve);
		}
		else
		{
			layerInstance._fadeParameter.SetTarget(Fabric.FabricTimer.Get(), 0.0f, layer.FadeOutTime, layer.FadeOutCurve);
		}
	}

	/// <summary>
	/// Matches the layer object's name exactly and the first match wins. A null or empty name gives
	/// -1.
	/// </summary>
	protected bool GetLayerIndex(string layerName, out int index)
	{
		if (!String.IsNullOrEmpty(layerName))
		{
			for (int curIndex = 0; curIndex < _layerComponents.Length; ++curIndex)
			{
				if (layerName == _layerComponents[curIndex].name)
				{
					index = curIndex;
					return true;
				}
			}
		}

		index = -1;
		return false;
	}

	/// <summary>
	/// Searches from one past the given time. If nothing lies ahead and the first layer loops, it
	/// searches again from 0 and flags that the point comes after the wrap. With no sync data or no
	/// point it gives -1 and false, which callers treat as apply-at-once.
	/// </summary>
	protected bool FindNextSyncPoint(int timeInTicksToNow, out int nextSyncedTime, out bool nextSyncAfterLoop)
	{
		nextSyncAfterLoop = false;
		nextSyncedTime = -1;
		if (_bpmSyncData != null)
		{
			nextSyncedTime = _bpmSyncData.FindNextSyncPoint(timeInTicksToNow + 1);

			if (nextSyncedTime < 0 && _firstLayerComponent.Loop)
			{
				nextSyncedTime = _bpmSyncData.FindNextSyncPoint(0);
				if (nextSyncedTime >= 0)
				{
					nextSyncAfterLoop = true;
				}
			}
		}

		return nextSyncedTime >= 0;
	}

	// Return true if the supplied stage is the currently active one.
	public bool IsCurrentStageActive(int stage) 
	{
		return currentInstances.Any(i => (IsPlaying(i) && _stages[stage] != null && _stages[stage].IsPlaying(GetChildInstance(i, _stages[stage], true))));
	}

	/// <summary>
	/// A null stage plays nothing and leaves _activeStage unchanged. For the loop, every layer
	/// starts together and inactive ones are held at volume 0, so they stay aligned for later
	/// fades.
	/// </summary>
	private void PlayStage(ComponentInstance instance, LayeredAudioComponent.Stage stage)
	{
		if (_stages[(int)stage] != null)
		{
			if (stage == LayeredAudioComponent.Stage.Loop)
			{
				ComponentInstance loopInstance = GetChildInstance(instance, _stages[(int)Stage.Loop], true);
				for (int layerIndex = 0; layerIndex < _layerComponents.Length; ++layerIndex)
				{
					_activeLayers[layerIndex] = _nextLayers[layerIndex];
					_layerComponents[layerIndex].PlayInternal(_stages[(int)Stage.Loop].GetChildInstance(loopInstance, _layerComponents[layerIndex], true), 0.0f, 0.5f, false);
					_layerComponents[layerIndex].Volume = _activeLayers[layerIndex] ? 1.0f : 0.0f;
				}
			}
			else
			{
				_stages[(int)stage].PlayInternal(GetChildInstance(instance, _stages[(int)stage], true), 0.0f, 0.5f, false);
			}
			_activeStage = stage;
		}
	}

	internal override void StopInternal(ComponentInstance instance, bool immediate, float fadeOutTime, float fadeOutCurve, double dspTimeOffset=0)
	{
		if (_activeStage == Stage.Intro || _activeStage == LayeredAudioComponent.Stage.Outro)
		{
			base.StopInternal(instance, immediate, fadeOutTime, fadeOutCurve);
		}
		else if (_activeStage == LayeredAudioComponent.Stage.Loop)
		{
			// An immediate stop in the loop silences each layer without playing the outro.
			if (immediate)
			{
				ComponentInstance loopInstance = GetChildInstance(instance, _stages[(int)Stage.Loop], true);
				for (int layerIndex = 0; layerIndex < _layerComponents.Length; ++layerIndex)
				{
					_layerComponents[layerIndex].StopInternal(_stages[(int)Stage.Loop].GetChildInstance(loopInstance, _layerComponents[layerIndex], true), immediate, 0.0f, 0.5f);
				}
			}
			else
			{
				// A loop stops on the next sync beat (or at once when none is pending) through
				// TriggerLayerChanges, which then plays the outro.
				_waitToStop = true;
				if (_nextSyncedTimeMs == -1)
				{
					TriggerLayerChanges(instance);
				}
			}
		}
	}

	/// <summary>
	/// When the intro ends, the loop is scheduled dspFadeInTimeRemaining seconds from now, and the
	/// base finish is skipped so the component keeps playing. Only the end of the outro finishes
	/// it; the end of the loop does nothing here.
	/// </summary>
	protected override void FinishPlaying(ComponentInstance instance, double dspFadeInTimeRemaining)
	{
		if (_activeStage == LayeredAudioComponent.Stage.Intro)
		{
			instance._playScheduled = AudioSettings.dspTime + dspFadeInTimeRemaining;
			PlayStage(instance, Stage.Loop);
		}
		else if (_activeStage == LayeredAudioComponent.Stage.Outro)
		{
			base.FinishPlaying(instance, dspFadeInTimeRemaining);
		}
	}

	public override Fabric.EventResult OnProcessEvent(Fabric.Event eventRef, ComponentInstance endPoint)
	{
		switch (eventRef.EventAction)
		{
		case Fabric.ActionType.EnableLayer:
			{
				string layerName = (string)eventRef._parameter;
				SetLayerActiveSynced(layerName, true);
				return Fabric.EventResult.Handled;
			}
		case Fabric.ActionType.DisableLayer:
			{
				string layerName = (string)eventRef._parameter;
				SetLayerActiveSynced(layerName, false);
				return Fabric.EventResult.Handled;
			}
		case Fabric.ActionType.SwitchLayers:
			{
				string layerName = (string)eventRef._parameter;
				SwitchLayersSynced(layerName);
				return Fabric.EventResult.Handled;
			}
		default:
			return base.OnProcessEvent(eventRef, endPoint);
		}
	}

	int _numLayers;
	BitArray _activeLayers;
	BitArray _nextLayers;
	BitArray _initialLayers;
	/// <summary>
	/// A value of -1 means no sync point is pending. Otherwise it holds milliseconds of track time,
	/// in this pass or the next one as _nextSyncAfterLoop says.
	/// </summary>
	int _nextSyncedTimeMs = -1;
	float _trackTime;
	bool _nextSyncAfterLoop;

	AudioComponent _firstLayerComponent;
	Fabric.FabricComponent[] _layerComponents;
	Stage _activeStage;
	bool _waitToStop;
}
