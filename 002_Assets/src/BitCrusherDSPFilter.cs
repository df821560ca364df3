/*
 * Exposes the BitCrusherDSP settings as Fabric DSP parameters and copies their values onto each
 * BitCrusherDSP instance this component drives.
 */
using UnityEngine;
using System;
using Fabric;

/// <summary>
/// Simple class for adding a custom BitCrusher DSP to an audio component type instance.
/// </summary>
[AddComponentMenu("Fabric/DSP/BitCrusherDSPFilter")]
public class BitCrusherDSPFilter : DSPComponent
{
	public DSPParameter _WetMix = new DSPParameter(1.0f, 0.0f, 1.0f);
	public DSPParameter _EffectGain = new DSPParameter(1.0f, 0.0f, 2.0f);
	public DSPParameter _BitCount = new DSPParameter(8, 1, 16);
	/// <summary>
	/// The last two numbers match BitCrusherDSP's own limits: 1 to 16 bits and 260 to 44000 Hz.
	/// </summary>
	public DSPParameter _SampleRate = new DSPParameter(8000, 260, 44000);

	public override void OnInitialise(bool missingOnly)
	{
		if (missingOnly)
		{
			OnInitialise("BitCrusherDSP");
		}
		Type = Fabric.ObjectType.BitCrusher;
		AddParameter("WetMix", _WetMix);
		AddParameter("EffectGain", _EffectGain);
		AddParameter("BitCount", _BitCount);
		AddParameter("SampleRate", _SampleRate);
		UpdateParameters();
	}

	public override void UpdateParameters()
	{
		if (!_WetMix.HasReachedTarget() && !_EffectGain.HasReachedTarget() && !_BitCount.HasReachedTarget() && !_SampleRate.HasReachedTarget())
		{
			return;
		}

		// Entries that are not a BitCrusherDSP give null from the cast and are skipped. Each
		// filter's Update then sees the changed fields and recalculates.
		for (int i = 0; i < _dspInstances.Count; ++i)
		{
			{
				BitCrusherDSP filter = _dspInstances[i] as BitCrusherDSP;
				if (filter)
				{
					filter.wetMix = _WetMix.GetValue();
					filter.effectGain = _EffectGain.GetValue();
					filter.bitCount = _BitCount.GetValue();
					filter.sampleRate = _SampleRate.GetValue();
				}
			}
		}
	}
}
