/*
 * Drives one looping AudioClip from two input values, one for volume and one for pitch, each
 * mapped through an "up" or "down" CustomCurve chosen by whether the smoothed input is rising or
 * falling in magnitude. Every frame Update smooths the raw inputs, picks a curve per parameter,
 * cross-fades the curve output over a blend time when the direction flips, adds optional LFO
 * values, and writes volume and pitch to the AudioSource. Curve triggers can spawn one-shot
 * sources through PlayOneShot, which Update destroys once they stop. All volumes pass through
 * SetAudioSourceVolume, which routes to an AudioSourceGroupComponent when one has been set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DynamicAudioClip : MonoBehaviour
{
	/// <summary>
	/// AUTOMATIC lets Update choose up or down from the direction of change; UP forces the up
	/// curves; DOWN leaves both direction flags false, so the down curves are used.
	/// </summary>
	public enum UpDownCurve
	{
		AUTOMATIC,
		UP,
		DOWN
	}

	/// <summary>
	/// Only read by UsesUpCurves and UsesDownCurves and copied by CloneFromDynamicClip; Update
	/// evaluates all four curves whatever this holds.
	/// </summary>
	public enum CurvesAvailable
	{
		UP_AND_DOWN,
		UP_ONLY,
		DOWN_ONLY
	}

	public AudioClip m_AudioClip;

	/// <summary>
	/// Each rate is multiplied by Time.deltaTime to form the Mathf.Lerp factor, which clamps to 1,
	/// so 500 at 60 fps (about 8.3) makes the smoothed value reach the target in one frame.
	/// </summary>
	public float m_VolumeUpXLerpRate = 500f;

	public float m_VolumeDownXLerpRate = 500f;

	public float m_PitchUpXLerpRate = 500f;

	public float m_PitchDownXLerpRate = 500f;

	public float m_InitialUpLerpRate = 500f;

	/// <summary>
	/// While the absolute smoothed volume input is below this size, a rising input uses
	/// m_InitialUpLerpRate instead of m_VolumeUpXLerpRate.
	/// </summary>
	public float m_InitialUpLerpZoneSize;

	public float m_InitialPitchUpLerpRate = 500f;

	public float m_InitialPitchUpLerpZoneSize;

	public string m_FriendlyName;

	[SerializeField]
	private CustomCurve m_VolumeUpEnvelope;

	[SerializeField]
	private CustomCurve m_PitchUpEnvelope;

	[SerializeField]
	private CustomCurve m_VolumeDownEnvelope;

	[SerializeField]
	private CustomCurve m_PitchDownEnvelope;

	private UpDownCurve m_UpDownCurve;

	[SerializeField]
	private CurvesAvailable m_CurvesAvailable;

	/// <summary>
	/// Raw X inputs come from SetVolumeValue and SetPitchValue; Y values are curve outputs at the
	/// smoothed X, and the smoothed Y values are what reach the AudioSource.
	/// </summary>
	private float m_VolumeXValue;

	private float m_VolumeYValue;

	private float m_PitchXValue;

	private float m_PitchYValue;

	private float m_SmoothedVolumeXValue;

	private float m_SmoothedPitchXValue;

	private float m_SmoothedVolumeYValue;

	private float m_SmoothedPitchYValue;

	private AudioSource m_AudioSource;

	public bool m_VolumeLFO_Enabled;

	public bool m_PitchLFO_Enabled;

	public LFO m_VolumeLFO;

	public LFO m_PitchLFO;

	/// <summary>
	/// When set, a drop in the magnitude of the raw input pulls the smoothing target to at most 90
	/// percent of the current smoothed value and switches to m_DownInterpRateWhenSlowing.
	/// </summary>
	public bool m_ForceSmoothingDownWhenTargetDecreases;

	/// <summary>
	/// Blend timers count down from the up or down blend time after a direction change; the Start
	/// copies keep the full length for computing blend progress.
	/// </summary>
	private float m_VolumeBlendTimer;

	private float m_PitchBlendTimer;

	private float m_VolumeBlendTimerStart;

	private float m_PitchBlendTimerStart;

	public bool m_Mute;

	public bool m_Solo;

	/// <summary>
	/// One-shot sources created by PlayOneShot; Update removes and destroys each one once it stops
	/// playing.
	/// </summary>
	private List<AudioSource> m_TriggerSources = new List<AudioSource>();

	private float m_VolumeXValue_Previous;

	private float m_PitchXValue_Previous;

	/// <summary>
	/// Start as true so that a first frame judged as down counts as a direction change and begins a
	/// blend.
	/// </summary>
	private bool m_VolumeWasUp = true;

	private bool m_PitchWasUp = true;

	public float m_VolumeBlendTime_Up = 0.3f;

	public float m_PitchBlendTime_Up = 0.3f;

	public float m_VolumeBlendTime_Down = 0.3f;

	public float m_PitchBlendTime_Down = 0.3f;

	/// <summary>
	/// A single-frame rise in the signed smoothed input of at least this much is not treated as up.
	/// </summary>
	public float m_Debounce = 0.05f;

	/// <summary>
	/// Both curves of a parameter fire their triggers while the remaining blend time is at least
	/// this; below it only the active direction's curve fires.
	/// </summary>
	public float m_TriggerBlendThreshold = 0.1f;

	/// <summary>
	/// Not serialized and starts at zero, so every volume written through SetAudioSourceVolume is
	/// zero until SetBaseVolumeFactor is called.
	/// </summary>
	private float m_BaseVolumeFactor;

	private bool m_UpInterpRateOverrideEnabled;

	public float m_UpInterpRateOverride = 0.5f;

	public float m_DownInterpRateWhenSlowing = 0.5f;

	private GameObject m_MasterAudioSource;

	private AudioSourceGroupComponent m_FabricComponent;

	public void EnableUpInterpRateOverride(bool a)
	{
		m_UpInterpRateOverrideEnabled = a;
	}

	/// <summary>
	/// If Start has already created the looping source it is registered now; otherwise Start
	/// registers it once created.
	/// </summary>
	public void SetFabricComponent(AudioSourceGroupComponent a)
	{
		m_FabricComponent = a;
		if ((bool)m_AudioSource)
		{
			AddAudioSourceToFabric(m_AudioSource);
		}
	}

	public void ToggleMute()
	{
		m_Mute = !m_Mute;
	}

	public void SetMute(bool a)
	{
		m_Mute = a;
	}

	public bool IsMuted()
	{
		return m_Mute;
	}

	public void SetSolo(bool a)
	{
		m_Solo = a;
	}

	public bool IsSolo()
	{
		return m_Solo;
	}

	public void SetVolumeValue(float a)
	{
		m_VolumeXValue = a;
	}

	public void SetPitchValue(float a)
	{
		m_PitchXValue = a;
	}

	public float GetRuntimeVolumeXValue()
	{
		return m_VolumeXValue;
	}

	public float GetSmoothedRuntimeVolumeXValue()
	{
		return m_SmoothedVolumeXValue;
	}

	public float GetRuntimePitchXValue()
	{
		return m_PitchXValue;
	}

	public float GetSmoothedRuntimePitchXValue()
	{
		return m_SmoothedPitchXValue;
	}

	public float GetRuntimeVolumeYValue()
	{
		return m_VolumeYValue;
	}

	public float GetSmoothedRuntimeVolumeYValue()
	{
		return m_SmoothedVolumeYValue;
	}

	public float GetRuntimePitchYValue()
	{
		return m_PitchYValue;
	}

	public float GetSmoothedRuntimePitchYValue()
	{
		return m_SmoothedPitchYValue;
	}

	public string GetFriendlyName()
	{
		return m_FriendlyName;
	}

	/// <summary>
	/// Skips the smoothing and blending by copying the current raw X and last computed Y into the
	/// smoothed fields.
	/// </summary>
	public void SnapSmoothedVolumeValue()
	{
		m_SmoothedVolumeXValue = m_VolumeXValue;
		m_SmoothedVolumeYValue = m_VolumeYValue;
	}

	public void SnapSmoothedPitchValue()
	{
		m_SmoothedPitchXValue = m_PitchXValue;
		m_SmoothedPitchYValue = m_PitchYValue;
	}

	/// <summary>
	/// Clamped to 0..1 because it scales every volume this component writes.
	/// </summary>
	public void SetBaseVolumeFactor(float a)
	{
		m_BaseVolumeFactor = Mathf.Clamp01(a);
	}

	/// <summary>
	/// Clones a child named "AudioSourceMaster" when one exists, so the looping source inherits its
	/// settings; otherwise a bare AudioSource is added to this object.
	/// </summary>
	private void Start()
	{
		m_MasterAudioSource = GameObjectExtensions.FindChildGameObjectByName(gameObject, "AudioSourceMaster", true);
		if ((bool)m_MasterAudioSource)
		{
			GameObject obj = UnityEngine.Object.Instantiate(m_MasterAudioSource, base.transform.position, base.transform.rotation) as GameObject;
			obj.transform.parent = base.transform;
			obj.name = m_FriendlyName + " AudioSource(Clone)";
			m_AudioSource = obj.GetComponent<AudioSource>();
		}
		else
		{
			m_AudioSource = base.gameObject.AddComponent<AudioSource>();
		}
		m_AudioSource.clip = m_AudioClip;
		m_AudioSource.loop = true;
		AddAudioSourceToFabric(m_AudioSource);
		// Seeds the Y values from the up curves at input 0 so the first frames do not blend from
		// zero.
		if (m_VolumeUpEnvelope != null)
		{
			m_VolumeYValue = m_VolumeUpEnvelope.Evaluate(0f);
			m_SmoothedVolumeYValue = m_VolumeYValue;
		}
		if (m_PitchUpEnvelope != null)
		{
			m_PitchYValue = m_PitchUpEnvelope.Evaluate(0f);
			m_SmoothedPitchYValue = m_PitchYValue;
		}
	}

	/// <summary>
	/// Curves are named from the friendly name plus a parameter and direction suffix, so the name
	/// should be set before any of them is looked up.
	/// </summary>
	public void CreateCurves(string friendlyName, Color volumeCurveColor, Color pitchCurveColor)
	{
		m_FriendlyName = friendlyName;
		m_VolumeUpEnvelope = new CustomCurve(this, friendlyName + "_Volume_Up", volumeCurveColor, true);
		m_VolumeDownEnvelope = new CustomCurve(this, friendlyName + "_Volume_Down", volumeCurveColor, true);
		m_PitchUpEnvelope = new CustomCurve(this, friendlyName + "_Pitch_Up", pitchCurveColor, true);
		m_PitchDownEnvelope = new CustomCurve(this, friendlyName + "_Pitch_Down", pitchCurveColor, true);
	}

	/// <summary>
	/// Copies curves (cloned and owned by this component) and tuning values only; runtime inputs,
	/// LFO references, mute, solo and the base volume factor are left unchanged.
	/// </summary>
	public void CloneFromDynamicClip(DynamicAudioClip c)
	{
		m_VolumeUpEnvelope = c.GetVolumeUpCurve().Clone(this);
		m_VolumeDownEnvelope = c.GetVolumeDownCurve().Clone(this);
		m_PitchUpEnvelope = c.GetPitchUpCurve().Clone(this);
		m_PitchDownEnvelope = c.GetPitchDownCurve().Clone(this);
		m_FriendlyName = c.m_FriendlyName;
		m_AudioClip = c.m_AudioClip;
		m_PitchDownXLerpRate = c.m_PitchDownXLerpRate;
		m_PitchUpXLerpRate = c.m_PitchUpXLerpRate;
		m_VolumeDownXLerpRate = c.m_VolumeDownXLerpRate;
		m_VolumeUpXLerpRate = c.m_VolumeUpXLerpRate;
		m_InitialUpLerpRate = c.m_InitialUpLerpRate;
		m_InitialUpLerpZoneSize = c.m_InitialUpLerpZoneSize;
		m_InitialPitchUpLerpRate = c.m_InitialPitchUpLerpRate;
		m_InitialPitchUpLerpZoneSize = c.m_InitialPitchUpLerpZoneSize;
		m_VolumeBlendTime_Up = c.m_VolumeBlendTime_Up;
		m_PitchBlendTime_Up = c.m_PitchBlendTime_Up;
		m_VolumeBlendTime_Down = c.m_VolumeBlendTime_Down;
		m_PitchBlendTime_Down = c.m_PitchBlendTime_Down;
		m_TriggerBlendThreshold = c.m_TriggerBlendThreshold;
		m_Debounce = c.m_Debounce;
		m_VolumeLFO_Enabled = c.m_VolumeLFO_Enabled;
		m_PitchLFO_Enabled = c.m_PitchLFO_Enabled;
		m_CurvesAvailable = c.m_CurvesAvailable;
		m_ForceSmoothingDownWhenTargetDecreases = c.m_ForceSmoothingDownWhenTargetDecreases;
		m_UpInterpRateOverride = c.m_UpInterpRateOverride;
		m_DownInterpRateWhenSlowing = c.m_DownInterpRateWhenSlowing;
	}

	public CustomCurve GetVolumeUpCurve()
	{
		return m_VolumeUpEnvelope;
	}

	public CustomCurve GetVolumeDownCurve()
	{
		return m_VolumeDownEnvelope;
	}

	public CustomCurve GetPitchUpCurve()
	{
		return m_PitchUpEnvelope;
	}

	public CustomCurve GetPitchDownCurve()
	{
		return m_PitchDownEnvelope;
	}

	public void EnableVolumeLFO(bool a)
	{
		m_VolumeLFO_Enabled = a;
	}

	public LFO GetVolumeLFO()
	{
		return m_VolumeLFO;
	}

	public void EnablePitchLFO(bool a)
	{
		m_PitchLFO_Enabled = a;
	}

	public LFO GetPitchLFO()
	{
		return m_PitchLFO;
	}

	/// <summary>
	/// Zero counts as non-negative, so 0 and any positive value share a sign.
	/// </summary>
	private bool IsSameSign(float a, float b)
	{
		return (a >= 0f && b >= 0f) || (a < 0f && b < 0f);
	}

	/// <summary>
	/// Order matters: smoothing X must precede direction detection, which compares against the
	/// values captured before smoothing, and the direction flags are stored only at the end so the
	/// next frame can detect a flip.
	/// </summary>
	private void Update()
	{
		m_AudioSource.mute = m_Mute;
		// The clip can be reassigned at runtime; the source is stopped first and restarted later
		// by the volume threshold check.
		if (m_AudioSource.clip != m_AudioClip)
		{
			if (m_AudioSource.isPlaying)
			{
				m_AudioSource.Stop();
			}
			m_AudioSource.clip = m_AudioClip;
		}
		// Smoothed values before this frame's smoothing, used to detect direction and as the
		// previous position for curve triggers.
		float num = m_SmoothedVolumeXValue;
		float num2 = m_SmoothedPitchXValue;
		float num3 = m_VolumeXValue;
		float num4 = m_PitchXValue;
		bool flag = false;
		if (m_ForceSmoothingDownWhenTargetDecreases)
		{
			float num5 = -5E-05f;
			if (IsSameSign(num, m_SmoothedVolumeXValue))
			{
				// Change in raw magnitude since last frame, scaled by deltaTime; 1.0 falling to
				// 0.9 at deltaTime 0.02 gives -0.002, below the -0.00005 limit.
				float num6 = (Mathf.Abs(m_VolumeXValue) - Mathf.Abs(m_VolumeXValue_Previous)) * Time.deltaTime;
				if (num6 < num5)
				{
					num3 = Mathf.Min(m_SmoothedVolumeXValue * 0.9f, m_VolumeXValue);
					flag = true;
				}
			}
			if (IsSameSign(num2, m_SmoothedPitchXValue))
			{
				float num7 = (Mathf.Abs(m_PitchXValue) - Mathf.Abs(m_PitchXValue_Previous)) * Time.deltaTime;
				if (num7 < num5)
				{
					num4 = Mathf.Min(m_SmoothedPitchXValue * 0.9f, m_PitchXValue);
					flag = true;
				}
			}
		}
		// Recorded after the drop check so the next frame compares against this frame's raw input.
		m_VolumeXValue_Previous = m_VolumeXValue;
		m_PitchXValue_Previous = m_PitchXValue;
		// Falling or steady targets use the down rate; a target larger in magnitude than the
		// smoothed value picks, in order, the override, the initial-zone rate, or the normal up
		// rate.
		float num8 = ((!flag) ? m_VolumeDownXLerpRate : m_DownInterpRateWhenSlowing);
		if (Mathf.Abs(num3) > Mathf.Abs(m_SmoothedVolumeXValue))
		{
			if (m_UpInterpRateOverrideEnabled)
			{
				num8 = m_UpInterpRateOverride;
			}
			else if (Mathf.Abs(m_SmoothedVolumeXValue) < m_InitialUpLerpZoneSize)
			{
				num8 = m_InitialUpLerpRate;
			}
			else
			{
				num8 = m_VolumeUpXLerpRate;
			}
		}
		float num9 = ((!flag) ? m_PitchDownXLerpRate : m_DownInterpRateWhenSlowing);
		if (Mathf.Abs(num4) > Mathf.Abs(m_SmoothedPitchXValue))
		{
			if (m_UpInterpRateOverrideEnabled)
			{
				num9 = m_UpInterpRateOverride;
			}
			else if (Mathf.Abs(m_SmoothedPitchXValue) < m_InitialPitchUpLerpZoneSize)
			{
				num9 = m_InitialPitchUpLerpRate;
			}
			else
			{
				num9 = m_PitchUpXLerpRate;
			}
		}
		// Example: rate 0.5 at deltaTime 0.02 gives factor 0.01, so smoothed 0 moves 1 percent of
		// the way to a target of 10, reaching 0.1.
		m_SmoothedVolumeXValue = Mathf.Lerp(m_SmoothedVolumeXValue, num3, num8 * Time.deltaTime);
		m_SmoothedPitchXValue = Mathf.Lerp(m_SmoothedPitchXValue, num4, num9 * Time.deltaTime);
		float value;
		float num10;
		float num11;
		float num12;
		bool flag2 = false;
		bool flag3 = false;
		if (m_UpDownCurve == UpDownCurve.AUTOMATIC)
		{
			// Up means the smoothed magnitude grew this frame.
			flag2 = Mathf.Abs(m_SmoothedVolumeXValue) > Mathf.Abs(num);
			flag3 = Mathf.Abs(m_SmoothedPitchXValue) > Mathf.Abs(num2);
			// Example: smoothed going 0.2 to 0.3 differs by 0.1, not below the 0.05 default, so
			// the frame is treated as down; for negative values moving away from zero the
			// difference is negative and always passes.
			flag2 &= m_SmoothedVolumeXValue - num < m_Debounce;
			flag3 &= m_SmoothedPitchXValue - num2 < m_Debounce;
		}
		else if (m_UpDownCurve == UpDownCurve.UP)
		{
			flag2 = true;
			flag3 = true;
		}
		// True only on the frame the direction differs from the previous frame.
		bool flag4 = m_VolumeWasUp != flag2;
		bool flag5 = m_PitchWasUp != flag3;
		float num13 = m_TriggerBlendThreshold;
		// Both curves are always evaluated; the flags only choose which result becomes the Y value
		// and which triggers fire.
		num11 = m_VolumeDownEnvelope.Evaluate(m_SmoothedVolumeXValue);
		if (m_VolumeBlendTimer >= num13 || !flag2)
		{
			HandleCurveTriggers(m_VolumeDownEnvelope, m_SmoothedVolumeXValue, num);
		}
		value = m_VolumeUpEnvelope.Evaluate(m_SmoothedVolumeXValue);
		if (m_VolumeBlendTimer >= num13 || flag2)
		{
			HandleCurveTriggers(m_VolumeUpEnvelope, m_SmoothedVolumeXValue, num);
		}
		num12 = m_PitchDownEnvelope.Evaluate(m_SmoothedPitchXValue);
		if (m_PitchBlendTimer >= num13 || !flag3)
		{
			HandleCurveTriggers(m_PitchDownEnvelope, m_SmoothedPitchXValue, num2);
		}
		num10 = m_PitchUpEnvelope.Evaluate(m_SmoothedPitchXValue);
		if (m_PitchBlendTimer >= num13 || flag3)
		{
			HandleCurveTriggers(m_PitchUpEnvelope, m_SmoothedPitchXValue, num2);
		}
		m_VolumeYValue = ((!flag2) ? num11 : value);
		m_PitchYValue = ((!flag3) ? num12 : num10);
		// A flip restarts the blend with the length for the new direction.
		if (flag4)
		{
			m_VolumeBlendTimer = ((!flag2) ? m_VolumeBlendTime_Down : m_VolumeBlendTime_Up);
			m_VolumeBlendTimerStart = m_VolumeBlendTimer;
		}
		if (flag5)
		{
			m_PitchBlendTimer = ((!flag3) ? m_PitchBlendTime_Down : m_PitchBlendTime_Up);
			m_PitchBlendTimerStart = m_PitchBlendTimer;
		}
		if (m_VolumeBlendTimer > 0f)
		{
			// The factor is the elapsed fraction of the blend, for example start 0.3 and remaining
			// 0.15 gives 0.5; because it lerps from the already moved smoothed value each frame,
			// it converges before the timer ends.
			m_SmoothedVolumeYValue = Mathf.Lerp(m_SmoothedVolumeYValue, m_VolumeYValue, 1f / m_VolumeBlendTimerStart * (m_VolumeBlendTimerStart - m_VolumeBlendTimer));
			m_VolumeBlendTimer -= Time.deltaTime;
		}
		else
		{
			m_SmoothedVolumeYValue = m_VolumeYValue;
		}
		if (m_PitchBlendTimer > 0f)
		{
			m_SmoothedPitchYValue = Mathf.Lerp(m_SmoothedPitchYValue, m_PitchYValue, 1f / m_PitchBlendTimerStart * (m_PitchBlendTimerStart - m_PitchBlendTimer));
			m_PitchBlendTimer -= Time.deltaTime;
		}
		else
		{
			m_SmoothedPitchYValue = m_PitchYValue;
		}
		// LFO values are added after blending; the volume LFO affects only the written volume, not
		// the play and stop decision below.
		float num14 = m_SmoothedVolumeYValue;
		m_AudioSource.pitch = m_SmoothedPitchYValue;
		if (m_VolumeLFO != null && m_VolumeLFO_Enabled)
		{
			num14 += m_VolumeLFO.GetValue();
		}
		if (m_PitchLFO != null && m_PitchLFO_Enabled)
		{
			m_AudioSource.pitch += m_PitchLFO.GetValue();
		}
		SetAudioSourceVolume(m_AudioSource, num14);
		// Playback is gated on the blended curve volume before the LFO and base factor: at or
		// below 0.01 stops the loop, at or above 0.01 starts it.
		if (m_AudioSource.isPlaying)
		{
			if (m_SmoothedVolumeYValue <= 0.01f)
			{
				m_AudioSource.Stop();
			}
		}
		else if (m_SmoothedVolumeYValue >= 0.01f)
		{
			m_AudioSource.Play();
		}
		// The index steps back after each removal so the element shifted into that slot is not
		// skipped.
		for (int i = 0; i < m_TriggerSources.Count; i++)
		{
			AudioSource audioSource = m_TriggerSources[i];
			if (!audioSource.isPlaying)
			{
				m_TriggerSources.RemoveAt(i);
				i--;
				RemoveAudioSourceFromFabric(audioSource);
				UnityEngine.Object.Destroy(audioSource.gameObject);
			}
		}
		m_VolumeWasUp = flag2;
		m_PitchWasUp = flag3;
	}

	/// <summary>
	/// The one-shot's volume is set once here and is not updated by Update; the source is destroyed
	/// by Update after it finishes.
	/// </summary>
	public void PlayOneShot(AudioClip c, float volume, float pitch)
	{
		GameObject gameObject;
		AudioSource audioSource;
		if ((bool)m_MasterAudioSource)
		{
			gameObject = UnityEngine.Object.Instantiate(m_MasterAudioSource, base.transform.position, base.transform.rotation) as GameObject;
			gameObject.transform.parent = base.transform;
			audioSource = gameObject.GetComponent<AudioSource>();
		}
		else
		{
			gameObject = new GameObject();
			gameObject.transform.parent = base.transform;
			gameObject.transform.localPosition = Vector3.zero;
			gameObject.transform.localRotation = Quaternion.identity;
			gameObject.transform.localScale = Vector3.one;
			audioSource = gameObject.AddComponent<AudioSource>();
		}
		gameObject.name = c.name;
		audioSource.loop = false;
		audioSource.clip = c;
		audioSource.pitch = pitch;
		audioSource.Play();
		m_TriggerSources.Add(audioSource);
		AddAudioSourceToFabric(audioSource);
		SetAudioSourceVolume(audioSource, volume);
	}

	/// <summary>
	/// Counts only one-shot sources still tracked, so finished ones drop out after the next Update.
	/// </summary>
	public int GetInstanceCount(AudioClip c)
	{
		int num = 0;
		foreach (AudioSource triggerSource in m_TriggerSources)
		{
			if (triggerSource.clip == c)
			{
				num++;
			}
		}
		return num;
	}

	/// <summary>
	/// For each trigger a curve reports between prev_x and x, every CustomCurveTriggeredAction on
	/// each resolved object is called with this clip, the curve and the trigger's volume.
	/// </summary>
	private void HandleCurveTriggers(CustomCurve curve, float x, float prev_x)
	{
		foreach (CustomCurve.CustomCurveTriggerResult item in curve.EvaluateTriggers(x, prev_x))
		{
			foreach (GameObject item2 in item.ResolveTriggers())
			{
				CustomCurveTriggeredAction[] components = item2.GetComponents<CustomCurveTriggeredAction>();
				foreach (CustomCurveTriggeredAction customCurveTriggeredAction in components)
				{
					customCurveTriggeredAction.Trigger(this, curve, item.GetTriggerVolume());
				}
			}
		}
	}

	protected void AddAudioSourceToFabric(AudioSource a)
	{
		if ((bool)m_FabricComponent)
		{
			m_FabricComponent.AddAudioSource(a);
		}
	}

	protected void RemoveAudioSourceFromFabric(AudioSource a)
	{
		if ((bool)m_FabricComponent)
		{
			m_FabricComponent.RemoveAudioSource(a);
		}
	}

	/// <summary>
	/// The base volume factor is applied on both paths, so a zero factor silences the source either
	/// way.
	/// </summary>
	protected void SetAudioSourceVolume(AudioSource a, float volume)
	{
		if ((bool)m_FabricComponent)
		{
			m_FabricComponent.SetAudioSourceVolume(a, volume * m_BaseVolumeFactor);
		}
		else
		{
			a.volume = volume * m_BaseVolumeFactor;
		}
	}

	public void SetUpDownCurve(UpDownCurve curve)
	{
		m_UpDownCurve = curve;
	}

	public void SetCurvesAvailable(CurvesAvailable avail)
	{
		m_CurvesAvailable = avail;
	}

	public CurvesAvailable GetCurvesAvailable()
	{
		return m_CurvesAvailable;
	}

	/// <summary>
	/// UP_AND_DOWN makes both this and UsesDownCurves true.
	/// </summary>
	public bool UsesUpCurves()
	{
		return m_CurvesAvailable != CurvesAvailable.DOWN_ONLY;
	}

	public bool UsesDownCurves()
	{
		return m_CurvesAvailable != CurvesAvailable.UP_ONLY;
	}

	public bool GetVolumeWasUp()
	{
		return m_VolumeWasUp;
	}

	public bool GetPitchWasUp()
	{
		return m_PitchWasUp;
	}

	/// <summary>
	/// Destroys all tracked one-shot objects, unregisters the looping source, then destroys the
	/// looping AudioSource component.
	/// </summary>
	private void OnDestroy()
	{
		for (int num = 0; num < m_TriggerSources.Count; num++)
		{
			AudioSource audioSource = m_TriggerSources[num];
			m_TriggerSources.RemoveAt(num);
			num--;
			RemoveAudioSourceFromFabric(audioSource);
			UnityEngine.Object.Destroy(audioSource.gameObject);
		}
		if ((bool)m_AudioSource)
		{
			RemoveAudioSourceFromFabric(m_AudioSource);
		}
		UnityEngine.Object.Destroy(m_AudioSource);
	}
}
