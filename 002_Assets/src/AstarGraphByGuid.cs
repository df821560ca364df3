/*
 * Serializable reference to an A* graph by GUID text, resolved on demand to that graph's index in
 * AstarPath.active.graphs. The required variant logs a message prefixed with the caller's reason
 * when the GUID is unset or matches nothing; the optional variant stays silent in those cases.
 */
using Logging;
using Pathfinding;
using System;
using UnityEngine;

[System.Serializable]
public class AstarGraphByGuid : System.Object {
	public string guidString;
	public bool IsSet() {return !string.IsNullOrEmpty(guidString);}
	private Pathfinding.Util.Guid ToGuid() {return Pathfinding.Util.Guid.Parse(guidString);} // could cache Guid, but OnBeforeSerialize is inconvenient and OnAfterDeserialize will run too often
	public bool ToGraphIndex(out Int32 i, String reason, UnityEngine.Object context) {return ToGraphIndexImpl(out i, true, reason, context);}
	public bool ToGraphIndexOptional(out Int32 i, UnityEngine.Object context) {return ToGraphIndexImpl(out i, false, null, context);}
	/// <summary>
	/// Returns false with i = -1 on any failure. A malformed GUID and a missing AstarPath are
	/// logged in both variants; null graph slots are skipped and the first matching index wins.
	/// </summary>
	private bool ToGraphIndexImpl(out Int32 i, Boolean required, String reason, UnityEngine.Object context) {

		i = -1;
		if(string.IsNullOrEmpty(guidString)) {
			if(required) Logger.Error(LibraryLog.ASTAR_EXTENSIONS, context, reason + " not set.");
			return false;
		}
		Pathfinding.Util.Guid guid;
		try {
			guid = ToGuid();
		} catch (FormatException e) {
			Debug.LogException(e, context);
			return false;
		}
		if(AstarPath.active == null) {
			Logger.Error(LibraryLog.ASTAR_EXTENSIONS, "Can't find the current AstarPath object. Make sure there is one; then try going into Script Execution Order and configuring AstarPath to run earlier than whatever is depending on it.", context);
			return false;
		}
		for(int k = 0; k < AstarPath.active.graphs.Length; k++) {
			NavGraph graph = AstarPath.active.graphs[k];
			if(graph == null || graph.guid != guid) continue;
			i = k;
			return true;
		}
		if(required) Logger.Error(LibraryLog.ASTAR_EXTENSIONS, context, reason + " " + guid + " doesn't match any graph.");
		return false;
	}
} // class
