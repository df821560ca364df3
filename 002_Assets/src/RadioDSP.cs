/*
 * Applies a radio-style effect to audio passing through this GameObject, in Unity's
 * OnAudioFilterRead callback. For each of up to two interleaved channels, samples are amplified
 * and hard-clipped, mixed with filtered hiss and run through a biquad low-pass or band-pass
 * filter. The result is then fed into a short feedback echo, scaled, and given unfiltered hiss,
 * and random clicks are added on top. Update reruns Recalc whenever the public filter settings or
 * the sample rate differ from the values last used. Per-channel filter, noise and echo positions
 * are kept in arrays, so each buffer continues where the previous one ended.
 */
using System;

using UnityEngine;

public class RadioDSP : MonoBehaviour
{
	private const int 	MAX_CHANNELS = 2;
	private const int 	MAX_SAMPLES = 8192;
	private const int 	MAX_REVERB_SAMPLES = 512;

	[NonSerialized][HideInInspector] public FilterType		filterType = FilterType.BANDPASS;
	[NonSerialized][HideInInspector] public float			outputGain = 0.3f;
	[NonSerialized][HideInInspector] public float			distortionGain = 5.0f;
	[NonSerialized][HideInInspector] public float			filteredHiss = 0.4f;
	[NonSerialized][HideInInspector] public float			unfilteredHiss = 0.02f;
	[NonSerialized][HideInInspector] public float			reverbGain = 0.4f;
	[NonSerialized][HideInInspector] public float			filterCenterFreq = 500f;
	[NonSerialized][HideInInspector] public float			filterQ = 2f;
	[NonSerialized][HideInInspector] public float			clicksPerSecond = 3f;
	[NonSerialized][HideInInspector] public float			clickLoudness = 0.25f;

	/// <summary>
	/// Settings the current filterCoeffs were built from; Update compares them with the public
	/// fields to decide when to recalculate.
	/// </summary>
	private FilterType	current_filterType;
	
	/// <summary>
	/// Starts at 48000 for the first Recalc in Awake and is then set to the output rate, so Update
	/// recalculates on the next frame if the two differ.
	/// </summary>
	private float		filter_Fs = 48000;
	private float   	current_Fs;
	private float   	current_f0;
	private float   	current_Q;

	/// <summary>
	/// Noise table of 16384 values in [-0.5, 0.5), filled once and read cyclically for the hiss and
	/// for the click spacing.
	/// </summary>
	private float[] 	noise = new float[MAX_SAMPLES * 2];
	/// <summary>
	/// Echo buffer split into one 512-sample ring per channel: channel 0 uses 0 to 511 and channel
	/// 1 uses 512 to 1023.
	/// </summary>
	private float[]		reverb = new float[MAX_REVERB_SAMPLES * 2];
	private int[]		chan_reverbStart = new int[MAX_CHANNELS];
	private int[]		chan_reverbEnd = new int[MAX_CHANNELS];
	private int[]		chan_reverbIdx = new int[MAX_CHANNELS];
	private float[]		chanX_1 = new float[MAX_CHANNELS];
	private float[]		chanX_2 = new float[MAX_CHANNELS];
	private float[]		chanY_1 = new float[MAX_CHANNELS];
	private float[]		chanY_2 = new float[MAX_CHANNELS];
	private int[]		chan_noiseIndex = new int[MAX_CHANNELS];
	/// <summary>
	/// Frame index of the next click, counted from the start of the current buffer; it can be past
	/// the buffer's end and carries over to later buffers.
	/// </summary>
	private int			clickIdx;
	private int			clickRandom;

	private FilterCoeffs	filterCoeffs;

	public enum FilterType
	{
		LOWPASS,
		BANDPASS,
	}
	
	/// <summary>
	/// Biquad coefficients that are not normalised; every use divides them by a0.
	/// </summary>
	private struct FilterCoeffs
	{
		public float a0;
		public float a1;
		public float a2;
		public float b0;
		public float b1;
		public float b2;
	}
	
	void Awake()
	{
		GenerateNoise();
		Recalc();

		for (int i = 0; i < MAX_CHANNELS; ++i)
		{
			chan_reverbStart[i] = i * MAX_REVERB_SAMPLES;
			chan_reverbEnd[i] = i * MAX_REVERB_SAMPLES + MAX_REVERB_SAMPLES;
			chan_reverbIdx[i] = chan_reverbStart[i];
		}
		filter_Fs = UnityEngine.AudioSettings.outputSampleRate;
	}
	
	void Recalc()
	{
		filterCoeffs = Recalc( filterType, filter_Fs, filterCenterFreq, filterQ );
		current_filterType = filterType;
		current_Fs = filter_Fs;
		current_f0 = filterCenterFreq;
		current_Q = filterQ;
	}
	
	FilterCoeffs Recalc( FilterType type, float Fs, float f0, float Q )
	{
		FilterCoeffs returnSet = new FilterCoeffs();
		
		// Alpha is sin(w0)/(2Q), so the floor on Q caps alpha at five times sin(w0); the rate
		// floor also keeps w0 from dividing by zero.
		if (Q < 0.1f)
		{
			Q = 0.1f;
		}
		
		if(Fs < 8000f)
		{
			Fs = 8000f;
		}
		
		// With the defaults of f0 500 and Fs 48000, w0 is about 0.0654 rad, and at Q 2 alpha is
		// about 0.0164.
		float w0 = 2f * Mathf.PI * f0 / Fs;
		
		float cos_w0 = Mathf.Cos(w0);
		float sin_w0 = Mathf.Sin(w0);
		
		float alpha = sin_w0 / (2f * Q);
		
		switch (type)
		{
		case FilterType.BANDPASS:
		{
			returnSet = RecalcBandPass(cos_w0, sin_w0, alpha);
			break;
		}
		case FilterType.LOWPASS:
		{
			returnSet = RecalcLowPass(cos_w0, sin_w0, alpha);
			break;
		}
		}
		
		return returnSet;
	}
	
	FilterCoeffs RecalcLowPass( float cos_w0, float sin_w0, float alpha )
	{
		FilterCoeffs returnSet;
		returnSet.b0 =  (1f - cos_w0)/2;
		returnSet.b1 =   1f - cos_w0  ;
		returnSet.b2 =  (1f - cos_w0)/2;
		returnSet.a0 =   1f + alpha   ;
		returnSet.a1 =  -2f * cos_w0  ;
		returnSet.a2 =   1f - alpha   ;

		return returnSet;
	}

	FilterCoeffs RecalcBandPass( float cos_w0, float sin_w0, float alpha )
	{
		FilterCoeffs returnSet;
		// b0 equals Q times alpha, so the band-pass gain at f0 is Q rather than 1.
		returnSet.b0 =   sin_w0/2  ;
		returnSet.b1 =   0         ;
		returnSet.b2 =  -sin_w0/2  ;
		returnSet.a0 =   1f + alpha;
		returnSet.a1 =  -2f * cos_w0  ;
		returnSet.a2 =   1f - alpha;

		return returnSet;
	}

	void GenerateNoise()
	{
		for( int sampIdx = 0 ; sampIdx < noise.Length ; ++sampIdx )
		{
			noise[sampIdx] = UnityEngine.Random.Range( -0.5f, 0.5f );
		}
	}

	void SimpleFilter(float[] buffer, FilterCoeffs filterCoeffs)
	{
		float a0 = filterCoeffs.a0;
		float a1 = filterCoeffs.a1;
		float a2 = filterCoeffs.a2;
		float b0 = filterCoeffs.b0;
		float b1 = filterCoeffs.b1;
		float b2 = filterCoeffs.b2;
		
		float x = buffer[buffer.Length-1];
		float x_1 = buffer[buffer.Length-2];

		float x_pre1 = 0;
		float x_pre2 = 0;

		for( int sampIdx = 0 ; sampIdx < buffer.Length ; ++sampIdx )
		{
			float x_0 = buffer[sampIdx];
			float result = (b0 / a0) * x_0 + (b1 / a0) * x + (b2 / a0) * x_1 - (a1 / a0) * x_pre1 - (a2 / a0) * x_pre2;
			
			buffer[sampIdx] = result;
			
			x_pre2 = x_pre1;
			x_pre1 = result;
			x_1 = x;
			x = x_0;
		}
	}
	
	void Update()
	{
		if(current_Q != filterQ ||
		   current_Fs != filter_Fs ||
		   current_f0 != filterCenterFreq ||
		   current_filterType != filterType
		   )
		{
			Recalc();
		}
	}
	
	void OnAudioFilterRead(float[] data, int channels)
	{
		float a0 = filterCoeffs.a0;
		float a1 = filterCoeffs.a1;
		float a2 = filterCoeffs.a2;
		float b0 = filterCoeffs.b0;
		float b1 = filterCoeffs.b1;
		float b2 = filterCoeffs.b2;

		int dataLength = data.Length;

		// Channels beyond the second are left unprocessed.
		for (int chanIdx = 0; chanIdx < channels && chanIdx < MAX_CHANNELS; ++chanIdx )
		{
			float x_1 = chanX_1[chanIdx];
			float x_2 = chanX_2[chanIdx];
			float y_1 = chanY_1[chanIdx];
			float y_2 = chanY_2[chanIdx];
			int noiseIdx = chan_noiseIndex[chanIdx];
			int reverbIdx = chan_reverbIdx[chanIdx];
			int reverbEnd = chan_reverbEnd[chanIdx];

			// Samples are interleaved, so stepping by the channel count visits only this channel.
			for (int idx = chanIdx; idx < dataLength; idx+=channels)
			{
				if(noiseIdx >= noise.Length)
				{
					noiseIdx = 0;
				}

				// Value this channel wrote 512 frames earlier, used as the echo tap; at 48000 Hz
				// that is about 10.7 ms.
				float reverb0 = reverb[reverbIdx];

				// Drive and hard clip: with gain 5, an input of 0.1 becomes 0.5 and an input of
				// 0.3 clips to 1. The filtered hiss is added before the filter, so the filter
				// shapes it.
				float x_0 = Mathf.Clamp( distortionGain * data[idx], -1f, 1f) + noise[noiseIdx]*filteredHiss;

				float y_0 = (b0 / a0) * x_0 + (b1 / a0) * x_1 + (b2 / a0) * x_2 - (a1 / a0) * y_1 - (a2 / a0) * y_2;

				float reverbSample = y_0 + (reverb0 * reverbGain);

				data[idx] = reverbSample * outputGain + noise[noiseIdx]*unfilteredHiss;

				y_2 = y_1;
				y_1 = y_0;
				x_2 = x_1;
				x_1 = x_0;
				// The sample before output gain is written back, so the echo feeds on itself,
				// scaled by reverbGain on each pass.
				reverb[reverbIdx++] = reverbSample;
				if (reverbIdx >= reverbEnd)
				{
					reverbIdx = chan_reverbStart[chanIdx];
				}
				noiseIdx++;
			}

			// Clicks are added once per buffer, after the last processed channel, to every
			// processed channel of each click frame.
			if (clicksPerSecond > 0 && chanIdx == Mathf.Min(channels, MAX_CHANNELS) - 1)
			{
				int frameCount = dataLength / channels;
				while (clickIdx < frameCount)
				{
					for (int c = 0; c <= chanIdx; ++c)
						data[clickIdx * channels + c] += clickLoudness;
					// The next gap is (noise + 1) * Fs / clicksPerSecond frames, which is 0.5 to
					// 1.5 times the mean spacing; at 48000 Hz and 3 clicks per second, that is
					// 8000 to 24000 frames.
					clickIdx += (int)((noise[clickRandom++]+1) * current_Fs / clicksPerSecond);
					if (clickRandom >= noise.Length)
						clickRandom = 0;
				}
				// Moves the pending click into the next buffer's frame numbering.
				clickIdx -= frameCount;
			}

			// Saved so the next callback resumes the filter, noise and echo exactly where this one
			// stopped.
			chan_noiseIndex[chanIdx] = noiseIdx;
			chan_reverbIdx[chanIdx] = reverbIdx;
			chanX_1[chanIdx] = x_1;
			chanX_2[chanIdx] = x_2;
			chanY_1[chanIdx] = y_1;
			chanY_2[chanIdx] = y_2;
		}
	}
}
