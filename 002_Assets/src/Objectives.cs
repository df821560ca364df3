/*
 * Keeps a process-wide table of integer objective values keyed by objective id, with callbacks for
 * each id that fire on every set. All access goes through static methods on one eagerly created
 * instance. Its constructor also registers a debug command that logs and returns every value.
 * Reads of unknown ids yield 0, and increments and listener registration create missing entries.
 */
global using ObjectiveManager = Objectives;
using System;
using System.Collections.Generic;
using Logging;
using WelreLia;

public class ObjectiveListener
{
	public ObjectiveChangedCallback callback;

	public int value;

	public ObjectiveListener(ObjectiveChangedCallback callback, int value)
	{
		this.callback = callback;
		this.value = value;
	}
}

public sealed class Objectives
{
	private Objectives()
	{
		this.dictionary = new Dictionary<int, int>();
		this.listeners = new Dictionary<int, List<ObjectiveListener>>();
		DebugCommands.Register(DbgCmd.dump_objectives, true, "Usage: 'dump_objectives' to see current value of all objectives", new Func<string, uLink.NetworkPlayer, object>(Objectives.Dump));
	}

	private static readonly Objectives instance = new Objectives();

	private Dictionary<int, int> dictionary;

	private Dictionary<int, List<ObjectiveListener>> listeners;

	private static Objectives Instance
	{
		get
		{
			return Objectives.instance;
		}
	}

	private static object Dump(string command, uLink.NetworkPlayer player)
	{
		string text = "DUMPING OBJECTIVE SYSTEM DATA\n";
		foreach (KeyValuePair<int, int> keyValuePair in Objectives.instance.dictionary)
		{
			string fullUidName = UidUtils.GetFullUidName(keyValuePair.Key);
			text += fullUidName + " @ " + keyValuePair.Value + "\n";
		}
		text += "FINISHED DUMP";
		Logger.Info(GameLog.GAME, new object[] { text });
		return text;
	}

	public static int GetObjective(int objectiveId)
	{
		int result;
		if (Objectives.Instance.dictionary.TryGetValue(objectiveId, out result))
		{
			return result;
		}
		return 0;
	}

	public static void IncrementObjective(int objectiveId, int amount = 1)
	{
		// A missing id counts as 0, so incrementing it by 3 stores 3 and notifies its listeners.
		Objectives.SetObjective(objectiveId, Objectives.GetObjective(objectiveId) + amount);
	}

	public static void SetObjective(int objectiveId, int value)
	{
		if (Objectives.Instance.dictionary.ContainsKey(objectiveId))
		{
			Objectives.Instance.dictionary[objectiveId] = value;
		}
		else
		{
			Objectives.Instance.dictionary.Add(objectiveId, value);
		}
		// Listeners fire even when the value did not change.
		if (Objectives.Instance.listeners.ContainsKey(objectiveId))
		{
			// Iterates over a copy so a callback can register or deregister listeners for this id
			// without breaking the loop.
			foreach (ObjectiveListener listener in new List<ObjectiveListener>(Objectives.Instance.listeners[objectiveId]))
			{
				ObjectiveChangedCallback callback = listener.callback;
				if (callback != null)
				{
					callback(objectiveId, value);
				}
			}
		}
	}

	public static void RegisterListener(int objectiveId, ObjectiveChangedCallback callback, int value = 0)
	{
		ObjectiveListener listener = new ObjectiveListener(callback, value);
		if (Objectives.Instance.listeners.ContainsKey(objectiveId))
		{
			Objectives.Instance.listeners[objectiveId].Add(listener);
		}
		else
		{
			List<ObjectiveListener> list = new List<ObjectiveListener>();
			list.Add(listener);
			Objectives.Instance.listeners.Add(objectiveId, list);
		}
		// A new id is seeded with 0 through SetObjective, which calls every listener for it with
		// value 0, including the one just added.
		if (!Objectives.Instance.dictionary.ContainsKey(objectiveId))
		{
			Objectives.SetObjective(objectiveId, 0);
		}
	}

	public static void DeRegisterListener(int objectiveId, ObjectiveChangedCallback callback)
	{
		if (Objectives.Instance.listeners.ContainsKey(objectiveId))
		{
			List<ObjectiveListener> list = Objectives.Instance.listeners[objectiveId];
			// Only the first listener with this callback is removed; if none matches, Remove is
			// given null and the list is unchanged.
			ObjectiveListener listener = list.Find((ObjectiveListener l) => l.callback == callback);
			list.Remove(listener);
			// Emptied lists are dropped, so the ContainsKey check in SetObjective skips ids with
			// no listeners.
			if (list.Count == 0)
			{
				Objectives.instance.listeners.Remove(objectiveId);
			}
		}
	}

	public static Dictionary<int, int> GetDictionary()
	{
		if (Objectives.instance != null)
		{
			return Objectives.instance.dictionary;
		}
		return null;
	}

	public static Dictionary<int, List<ObjectiveListener>> GetListeners()
	{
		if (Objectives.instance != null)
		{
			return Objectives.instance.listeners;
		}
		return null;
	}

	public static void InitialiseValues()
	{
		// Enumerates a copy because writing to the dictionary while enumerating it would throw;
		// values go to 0 without notifying listeners, and the ids are kept.
		foreach (KeyValuePair<int, int> keyValuePair in new Dictionary<int, int>(Objectives.instance.dictionary))
		{
			if (Objectives.instance.dictionary.ContainsKey(keyValuePair.Key))
			{
				Objectives.instance.dictionary[keyValuePair.Key] = 0;
			}
		}
	}
}
