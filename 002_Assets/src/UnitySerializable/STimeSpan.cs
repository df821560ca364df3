/*
 * Holds a TimeSpan as five Inspector-serializable ints. Converting back uses TimeSpan's
 * constructor, so oversized parts carry over, such as 90 minutes becoming 1h30; converting in
 * drops ticks below a millisecond.
 */
using System;
using UnityEngine;

namespace UnitySerializable
{
	[Serializable]
	public class STimeSpan
	{
		public int days;
		public int hours;
		public int minutes;
		public int seconds;
		public int milliseconds;

		public static implicit operator TimeSpan(STimeSpan a)
		{
			return new TimeSpan(a.days, a.hours, a.minutes, a.seconds, a.milliseconds);
		}

		public static explicit operator STimeSpan(TimeSpan a)
		{
			return new STimeSpan { days = a.Days, hours = a.Hours, minutes = a.Minutes, seconds = a.Seconds,
				milliseconds = a.Milliseconds };
		}
	}
}
