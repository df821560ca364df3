/*
 * Exposes the radio effect as a Fabric DSP component. Nine DSPParameters, each with a default, a
 * minimum and a maximum, are registered by name. Their current values are copied into every
 * RadioDSP instance the component holds, and RadioDSP's own Update turns changed filter settings
 * into new coefficients.
 */
using UnityEngine;
using Fabric;

[AddComponentMenu( "Fabric/DSP/RadioDSPFilter" )]
public class RadioDSPFilter : DSPComponent
{
	public DSPParameter	_OutputGain = new DSPParameter( 0.25f, 0f, 1f );
	public DSPParameter	_DistortionGain = new DSPParameter( 5f, 1f, 100f );
	public DSPParameter	_FilteredHiss = new DSPParameter( 0.4f, 0f, 1f );
	public DSPParameter	_UnfilteredHiss = new DSPParameter( 0.02f, 0f, 1f );
	public DSPParameter	_ReverbGain = new DSPParameter( 0.4f, 0f, 1.1f );
	public DSPParameter	_FilterCenterFreq = new DSPParameter( 500f, 10f, 10000f );
	/// <summary>
	/// The minimum of 0.1 matches the floor that RadioDSP.Recalc applies to Q.
	/// </summary>
	public DSPParameter	_FilterQ = new DSPParameter( 2f, 0.1f, 20f );
	public DSPParameter	_ClicksPerSecond = new DSPParameter( 3f, 0f, 100f );
	public DSPParameter	_ClickLoudness = new DSPParameter( 0.25f, 0.1f, 1f );


	public override void OnInitialise( bool overwrite)
	{
		if(overwrite)
		{
			// With overwrite set, the base initialisation runs with the name RadioDSP before the
			// parameters are registered.
			OnInitialise( "RadioDSP" );
		}

		Type = EffectType.Radio;

		AddParameter( "OutputGain", _OutputGain );
		AddParameter( "DistortionGain", _DistortionGain );
		AddParameter( "FilteredHiss", _FilteredHiss );
		AddParameter( "UnfilteredHiss", _UnfilteredHiss );
		AddParameter( "ReverbGain", _ReverbGain );
		AddParameter( "FilterCenterFreq", _FilterCenterFreq );
		AddParameter( "FilterQ", _FilterQ );
		AddParameter( "ClicksPerSecond", _ClicksPerSecond );
		AddParameter( "ClickLoudness", _ClickLoudness );

		// Pushes the starting values to the instances straight after the parameters are
		// registered.
		UpdateParameters();
	}

	public override void UpdateParameters()
	{
		if(!_OutputGain.HasReachedTarget()
		   && !_DistortionGain.HasReachedTarget()
		   && !_FilteredHiss.HasReachedTarget()
		   && !_UnfilteredHiss.HasReachedTarget()
		   && !_ReverbGain.HasReachedTarget()
		   && !_FilterCenterFreq.HasReachedTarget()
		   && !_FilterQ.HasReachedTarget()
		   && !_ClicksPerSecond.HasReachedTarget()
		   && !_ClickLoudness.HasReachedTarget()
		   )
		{
			return;
		}

		// Instances that are not RadioDSP are skipped; all nine values are copied together each
		// time this loop runs.
		for( int idx = 0; idx < _dspInstances.Count; ++idx )
		{
			RadioDSP dsp = _dspInstances[idx] as RadioDSP;
			if(dsp)
			{
				dsp.outputGain = _OutputGain.GetValue();
				dsp.distortionGain = _DistortionGain.GetValue();
				dsp.filteredHiss = _FilteredHiss.GetValue();
				dsp.unfilteredHiss = _UnfilteredHiss.GetValue();
				dsp.reverbGain = _ReverbGain.GetValue();
				dsp.filterCenterFreq = _FilterCenterFreq.GetValue();
				dsp.filterQ = _FilterQ.GetValue();
				dsp.clicksPerSecond = _ClicksPerSecond.GetValue();
				dsp.clickLoudness = _ClickLoudness.GetValue();
			}
		}
	}
}
