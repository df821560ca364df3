/*
 * Calls are dropped unless UNITY_EDITOR is defined, and the body is empty.
 */
using System.Diagnostics;

using Debug = UnityEngine.Debug;

public static class RegistrySantaDetector {
	[Conditional("UNITY_EDITOR")]
	public static void RecordThisInstantiation() {
	}
}
