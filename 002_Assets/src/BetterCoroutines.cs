/*
 * Coroutine helper, also usable as CoroutineUtils, that waits a whole number of seconds and then
 * invokes the given action.
 */
global using CoroutineUtils = BetterCoroutines;
using System;
using System.Collections;

using Logging;

using UnityEngine;

public class BetterCoroutines
{
	public static IEnumerator Delayed(int timeInSecondsToDelay, Action action) {
		yield return new WaitForSeconds(timeInSecondsToDelay);
		action();
	}
}
