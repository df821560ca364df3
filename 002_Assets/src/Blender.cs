using System;

[System.Serializable]
public class Blender 
	{
	// some helper functions
	public float 		m_CurrentVal;

	// data strucutures
	public float 		m_DestVal;
	/// <summary>
	/// Start value of the current fade, used by the linear, non-interp mode.
	/// </summary>
	private float 		m_OriginalVal;
	private float 		m_CurrentTime;
	private float 		m_FadeTime;
	private float 		m_Delay; // cache the delay value
	private float 		m_RequestedDelay; // delay as passed to the last Set, not counted down
	private bool 		m_IsAngle;
	/// <summary>
	/// Interp mode eases toward the destination each frame and has no fixed end time.
	/// </summary>
	private bool 		m_IsInterpBlend; // Do not reach dest val by end of fadeTime

		// c'tor 
		//-------------------
		public Blender(bool isAngle = false, bool isInterp = false) {
			this.m_DestVal = m_CurrentVal = 0.0f;
			this.m_FadeTime = this.m_CurrentTime = this.m_Delay = 0.0f;
			this.m_IsAngle = isAngle;
			this.m_IsInterpBlend = isInterp;
		}
		//===================

		// Just go to the given value
		//-------------------
		public void Reset ()
		{
			this.m_CurrentVal = this.m_DestVal = 0.0f;
		}
		public void Set (float v)
		{
			this.m_CurrentVal = this.m_DestVal = v;
			this.m_FadeTime = this.m_CurrentTime = this.m_Delay = 0.0f;
			this.m_RequestedDelay = 0.0f;
		}
		//===================

		// Time interpolate to the given value over the given time.
		// - won't set anything if setting same dest values. must wait to already either teachh dest value or stop() to allow setting
		// - if we have started moving to a dest value, won't let you change it unless you issue a stop or reach the dest value first
		//-------------------
		public void Set (float v, float fadeTime, float delay = 0.0f)
		{
			// Repeating the same target, time and delay does nothing, so calling this every frame
			// won't restart the fade.
			if (v != this.m_DestVal || fadeTime != this.m_FadeTime || delay != this.m_RequestedDelay)
				{
				this.m_OriginalVal = this.m_CurrentVal;
				this.m_DestVal = v;
				this.m_FadeTime = fadeTime;
				this.m_CurrentTime = 0.0f;
				this.m_Delay = delay;
				this.m_RequestedDelay = delay;
				}
		}
		//===================

		// Set an set of data explicitly 
		//-------------------
		public void SetInitialAndDest (float val, float destVal, float fadeTime, float delay = 0.0f)
		{
				this.m_CurrentVal = val;
				this.m_OriginalVal = this.m_CurrentVal;
				this.m_DestVal = destVal;
				this.m_FadeTime = fadeTime;
				this.m_CurrentTime = 0.0f;
				this.m_Delay = delay;
				this.m_RequestedDelay = delay;
		}
		//===================
		
		// Have we completely faded to the destination value?
		//-------------------
		public bool IsFinished ()
		{
			// Not meaningful for interp blends, which never advance m_CurrentTime.
			return (this.m_CurrentTime >= this.m_FadeTime);
		}
		//===================
		
		// Update our value, should be called every frame
		// - Time interpolate to the given value over the given time.
		//-------------------
		public void Update ()
		{
			float deltaTime = UnityEngine.Time.deltaTime;

			if (this.m_Delay > 0.0f)
				{
				this.m_Delay -= deltaTime;
				if (this.m_Delay > 0.0f) // if delay is more than a frame, wait
					return;

				// Only the time left over after the delay ran out is used this frame: delay 0.05
				// with a 0.08 frame leaves 0.03.
				deltaTime = -this.m_Delay; // Else, take delay once-off to compensate for when the delay expired.
				}

			// Account for frame-rate fluctuations
			//
			if (this.m_IsInterpBlend)
				{
				// Fill
				if (this.m_IsAngle)
					{
					// DeltaAngle takes the shortest way round, so 350 to 10 moves +20 degrees, not
					// -340.
					this.m_CurrentVal += UnityEngine.Mathf.DeltaAngle (this.m_CurrentVal, this.m_DestVal) * MathExtensions.FrameCompensatedInterpRate (this.m_FadeTime, deltaTime);
					MathExtensions.WrapAngleDegreesSigned (this.m_CurrentVal);
					}
				else
					{
					this.m_CurrentVal += (this.m_DestVal - this.m_CurrentVal) * MathExtensions.FrameCompensatedInterpRate (this.m_FadeTime, deltaTime);
					}
				}

			// Non-Interp Blend, reach dest val at fade end
			//
			else
				{
				// Next frame, Optimize
				if (this.m_CurrentTime <= this.m_FadeTime)
					{
					// Increment the timer
					this.m_CurrentTime += deltaTime;

					// Check if done!
					if (this.m_CurrentTime >= this.m_FadeTime)
						{
						// Pushing the timer past m_FadeTime skips this branch on later frames.
						this.m_CurrentTime = this.m_FadeTime + 1.0f;
						this.m_CurrentVal = this.m_DestVal;
						}
					else 
						{
						if (this.m_IsAngle) // nb: angles have a delta limitation
							{
							this.m_CurrentVal = MathExtensions.WrapAngleDegreesSigned (this.m_OriginalVal + UnityEngine.Mathf.DeltaAngle (this.m_OriginalVal, this.m_DestVal) * this.m_CurrentTime / this.m_FadeTime);
							}
						else
							{
							// Linear fade: from 0 to 10 over 2 seconds gives 2.5 at 0.5 seconds.
							this.m_CurrentVal = this.m_OriginalVal + (this.m_DestVal - this.m_OriginalVal) * this.m_CurrentTime / this.m_FadeTime;
							}
						}
					}
				}
		}
		//===================
		}
