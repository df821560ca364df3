/*
 * Serializable reference to an A* graph by its name, resolved on demand to an index in
 * AstarPath.active.graphs. The required variant logs failures prefixed with the caller's reason;
 * the optional one only logs a missing AstarPath.
 */
using System;
using Pathfinding;
using UnityEngine;
using Logging;

[System.Serializable]
public class AstarGraphByName : System.Object {
	public string graphName;
	public bool IsSet() {return !string.IsNullOrEmpty(graphName);}
	public bool ToGraphIndex(out Int32 i, String reason, UnityEngine.Object context) {return ToGraphIndexImpl(out i, true, reason, context);}
	public bool ToGraphIndexOptional(out Int32 i, UnityEngine.Object context) {return ToGraphIndexImpl(out i, false, null, context);}

	/// <summary>
	/// The name must match exactly one non-null graph, and the loop stops at the second match: for
	/// graphs named A, B, A it fails, logging indices 0 and 2, and i is left at 0 even though false
	/// is returned.
	/// </summary>
	private bool ToGraphIndexImpl(out Int32 i, Boolean required, String reason, UnityEngine.Object context) {
		i = -1;
		if(string.IsNullOrEmpty(graphName)) {
			if(required) Logger.Error(LibraryLog.ASTAR_EXTENSIONS, context, reason + " not set.");
			return false;
		}
		if(AstarPath.active == null) {
			Logger.Error(LibraryLog.ASTAR_EXTENSIONS, "Can't find the current AstarPath object. Make sure there is one; then try going into Script Execution Order and configuring AstarPath to run earlier than whatever is depending on it.", context);
			return false;
		}
		for(int k = 0; k < AstarPath.active.graphs.Length; k++) {
			NavGraph graph = AstarPath.active.graphs[k];
			if(graph == null || graph.name != graphName) continue;
			if(i == -1)  {
				i = k;
				continue;
			}
			if(required) Logger.Error(LibraryLog.ASTAR_EXTENSIONS, context, reason + " \"" + graphName + "\" matches multiple graphs, " + i + " and " + k + ".");
			return false;
		}
		if(i >= 0) return true;
		if(required) Logger.Error(LibraryLog.ASTAR_EXTENSIONS, context, reason + " \"" + graphName + "\" doesn't match any graph.");
		return false;
	}
} // class
