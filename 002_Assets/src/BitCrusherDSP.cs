using UnityEngine;

///Notes: 
///    is safe to use with multiple audio sources; [Awake] derives channel (left/right) depending
///    on number of audio sources present in one and the same game object.
///    is most likely not safe to be used across multiple game objects.
///bitCrusher: for documentation about: sample rate, bit count, etc, go to: http://www.musicdsp.org
public class BitCrusherDSP : MonoBehaviour
{
	const int MAX_CHANNELS = 2;

	public const int MAX_SAMPLE_RATE = 44000;
	public const int MIN_SAMPLE_RATE = 260;
	const int MAX_REVERB_SAMPLES = 512;

	/// Strength of the effect
	public float effectGain = 1.0f;

	/// controls the mix of the effect's dsp signal being delivered to the output buffer
	public float wetMix = 1.0f;

	/// How many bits each sample will be forced to use, reducing the audio quality.
	public float bitCount = 8;

	/// How often the the audio will be sampled, reducing the audio quality.
	public float sampleRate = 11025;

	//fast variables are rounded
	float current_sampleRate;
	float current_bitCount;
	float current_wetMix;
	float current_effectGain;
	//fast values
	float resampleSkip;

	float bitCountScalar = 1.0f;
	float bitCountScalarInv = 1.0f;

	float dryMix;
	bool passthrough;

	float[] chan_lastVal = new float[MAX_CHANNELS];
	float[] chan_sampleOffset = new float[MAX_CHANNELS];

	void Awake()
	{
		Recalc();
	}

	void Recalc()
	{
		int minReferenceRate = AudioSettings.outputSampleRate;
		// Invalid output rates, or targets above the output rate or MAX_SAMPLE_RATE, turn off
		// resampling.
		if (minReferenceRate <= 0 || (minReferenceRate < sampleRate || sampleRate > MAX_SAMPLE_RATE))
		{
			resampleSkip = 1.0f;
		}
		else
		{
			if (sampleRate < MIN_SAMPLE_RATE)
			{
				// Integer division, e.g. 48000/260 gives 184 rather than 184.6.
				resampleSkip = minReferenceRate/MIN_SAMPLE_RATE;
			}
			else
			{
				// e.g. 48000 / 11025 holds each crushed sample for about 4.35 output samples.
				resampleSkip = (float)minReferenceRate/sampleRate;
			}

			//Can't resample higher than the source
			if (resampleSkip < 1.0)
			{
				resampleSkip = 1.0f;
			}
		}

		//clamp the bits to stop them overflowing the 16-int limit when converting to unsigned range.
		bitCount = Mathf.Clamp(bitCount, 1.0f, 16.0f);
		// With 8 bits the scalar is 128, so the range -1..1 maps to 0..256 before truncation.
		bitCountScalar = Mathf.Pow(2, bitCount - 1); 
		bitCountScalarInv = 1.0f / bitCountScalar;

		wetMix = Mathf.Clamp01(wetMix);
		dryMix = 1.0f - wetMix;

		// With no audible change the filter leaves the buffer untouched, and the dry mix is not
		// applied.
		passthrough = (bitCount >= 16 && resampleSkip <= 1) || wetMix <= 0 || effectGain <= 0;


		current_sampleRate = sampleRate;
		current_bitCount = bitCount;
		current_wetMix = wetMix;
		current_effectGain = effectGain;
	}

	//Make sure we check for updates we need to effect in code
	void Update()
	{
		//Only do calulations when sample rate has changed.
		if (current_sampleRate != sampleRate || current_bitCount != bitCount || current_wetMix != wetMix || current_effectGain != effectGain)
		{
			Recalc();
		}
	}

	private void OnAudioFilterRead(float[] sourceData, int numSourceChannels)
	{
		if (passthrough)
		{
			return;
		}

		int length = sourceData.Length;

		//note, hardcoded soft-limit of MAX_CHANNELS.
		//Hardcoded to save calculations in the audio-thread, were alloc-ing more memory (aka new[]) will cause PAIN
		for (int chan = 0; chan < numSourceChannels && chan < MAX_CHANNELS; ++chan)
		{
			float chanLastVal = chan_lastVal[chan];
			float chanSampleOffset = chan_sampleOffset[chan];

			// Samples are interleaved, so the index advances by the channel count; channels past
			// MAX_CHANNELS are never processed.
			for (int index = chan; index < length; index += numSourceChannels)
			{
				float currentSample = sourceData[index];
				chanSampleOffset--;

				if (chanSampleOffset < 0)
				{
					// The fractional remainder is kept, so non-integer skips average out over
					// time.
					chanSampleOffset += resampleSkip;
					// Adding 1 moves samples into 0..2, so the cast truncates toward a single
					// rounding direction.
					int quant_int = (int)((currentSample + 1) * bitCountScalar);
					chanLastVal = effectGain * (bitCountScalarInv * quant_int - 1) * wetMix;
				}

				// The held crushed value already includes wetMix; the current dry sample is added
				// on top.
				sourceData[index] = chanLastVal + dryMix * currentSample;
			}

			// Per-channel state is carried over so the hold pattern continues across buffers.
			chan_sampleOffset[chan] = chanSampleOffset;
			chan_lastVal[chan] = chanLastVal;
		}
	}
}
