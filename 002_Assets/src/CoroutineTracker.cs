/*
 * Reports whether a Unity coroutine has finished. The first query for a coroutine starts a
 * tracking coroutine on the singleton instance; it yields on the given coroutine and sets a shared
 * flag in its finally block, and later queries read that flag. Wrappers are stored in a multimap
 * keyed by hash code. Each wrapper holds its coroutine by weak reference and is matched by
 * reference equality.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A hacky tool that allows checking if a coroutine currently in progress, which is not directly possible in Unity.
/// </summary>
[AddComponentMenu("")]
public class CoroutineTracker : RegistrySingleton<CoroutineTracker> {
	private class TrackingWrapper {
		internal WeakReference coroutine;
		
		internal bool isDone;
	}
	private static int numOperationsTillNextCleanup;
	
	private static Multimap<int, TrackingWrapper> trackingWrappers = new Multimap<int, TrackingWrapper>();
	
	public static bool IsDone(Coroutine c) {
		foreach (TrackingWrapper existing in trackingWrappers[c.GetHashCode()]) {
			if (existing.coroutine.Target == c) {
				return existing.isDone;
			}
		}
		
		if (--numOperationsTillNextCleanup <= 0) {
			CleanUp();
		}
		
		TrackingWrapper wrapper = new TrackingWrapper {
			coroutine = new WeakReference(c),
		};
		trackingWrappers.Add(c.GetHashCode(), wrapper);
		instance.StartCoroutine(Track(c, wrapper));
		return wrapper.isDone;
	}
	
	private static IEnumerator Track(Coroutine c, TrackingWrapper trackedCoroutine) {
		try {
			yield return c;
		} finally {
			trackedCoroutine.isDone = true;
		}
	}
	
	private static void CleanUp() {
		int elementsLeft = 0;
		
		foreach (KeyValuePair<int, TrackingWrapper[]> elem in trackingWrappers.ToArray()) {
			foreach (TrackingWrapper wrapper in elem.Value) {
				if (wrapper.coroutine.IsAlive) {
					++elementsLeft;
				} else {
					trackingWrappers.Remove(elem.Key, wrapper);
				}
			}
		}
		
		// The countdown drops only when a new coroutine is registered, so with 5 live entries left
		// the next sweep runs after 5 more untracked coroutines are queried.
		numOperationsTillNextCleanup = elementsLeft;
	}
}
