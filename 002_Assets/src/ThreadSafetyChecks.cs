/*
 * Walks the current call stack and logs an error for each constructor frame whose type derives
 * from UnityEngine.Object or carries [Serializable] (inherited lookup included). The error names
 * the type and a recommended fix.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using Debug=UnityEngine.Debug;
using Logging;
using Object=UnityEngine.Object;

public static class ThreadSafetyChecks {
	/// <summary>
	/// Conditional compiles calls away unless UNITY_EDITOR is defined; a null or empty
	/// recommendedFix gets the default text.
	/// </summary>
	[Conditional("UNITY_EDITOR")]
	public static void CheckNotCalledFromUnityObjectConstructors(string recommendedFix = null) {
		if(string.IsNullOrEmpty(recommendedFix))
			recommendedFix = "Please call the function from Awake(), Start(), OnEnable() or "+
				"something like that. However, don't reassign to "+
				"Inspector-editable fields from there, or you'll lose the "+
				"value set in the Inspector. In that case, it may help to "+
				"change the type of the field so that its initial value can "+
				"be expressed more simply.";
		var st = new StackTrace();
		foreach(var frame in st.GetFrames())
		{
			var m = frame.GetMethod();
			if(m.IsConstructor)
			{
				var t = m.DeclaringType;
				if(t.IsSubclassOf(typeof(Object)) ||
						t.GetCustomAttributes(typeof(SerializableAttribute), true).Length > 0)
				{
					Logger.Error(LibraryLog.MISC, "This function is not safe to call" +
						" from a constructor (or field initialiser) of type \"" + t +
						"\"! This is because Unity *might* call that constructor from" +
						" another thread during scene load. Recommended fix: " + recommendedFix);
				}
			}
		}
	}
}
