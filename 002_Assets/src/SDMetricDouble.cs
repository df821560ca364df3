/*
 * Accumulates a double during a frame. ResetFrame publishes the total to lastValue and zeroes the
 * accumulator for the next frame.
 */
using System;
[Serializable]
public class SDMetricDouble
{
	public double lastValue;
	private double accumValue;
	public void ResetFrame()
	{
		this.lastValue = this.accumValue;
		this.accumValue = 0.0;
	}
	public double GetAccum()
	{
		return this.accumValue;
	}
	public void SetAccum(double amount)
	{
		this.accumValue = amount;
	}
	public void Accum(double amount)
	{
		this.accumValue += amount;
	}
}
