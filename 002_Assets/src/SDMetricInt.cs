/*
 * Integer version of the per-frame accumulator: ResetFrame copies the running total to value and
 * restarts from zero.
 */
using System;
[Serializable]
public class SDMetricInt
{
	public int value;
	private int accumValue;
	public void ResetFrame()
	{
		this.value = this.accumValue;
		this.accumValue = 0;
	}
	public int GetAccum()
	{
		return this.accumValue;
	}
	public void SetAccum(int amount)
	{
		this.accumValue = amount;
	}
	public void Accum(int amount)
	{
		this.accumValue += amount;
	}
}
