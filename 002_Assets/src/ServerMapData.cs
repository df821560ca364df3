/*
 * Maps a map name to a server map name through parallel key and value lists, returning the input
 * when no value matches.
 */
using UnityEngine;
using System.Collections.Generic;

public class ServerMapData : ScriptableObject
{
	public List<string> keys = new List<string>();
	public List<string> values = new List<string>();

	public string LookupServerMapName(string name)
	{
		int index = keys.IndexOf(name);
		if (index >= 0 && index < values.Count)
		{
			return values[index];
		}

		return name;
	}
}
