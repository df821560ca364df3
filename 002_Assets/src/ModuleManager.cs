/*
 * Keeps one instantiated copy of each module, keyed by uid, with a count of how many users hold
 * it. The first IncrementModuleDataInstantiateCount for a uid copies the database item and sets
 * the count to 1. Later calls only raise the count. DecrementModuleDataInstantiateCount lowers the
 * count and destroys the copy when it reaches zero. GetModule returns the instantiated copy if
 * there is one, otherwise the database item. For example, two increments give a count of 2, and
 * the second decrement destroys the copy.
 */
using System.Collections.Generic;
using UnityEngine;

///
/// The ModuleManager reference manages the instance of all modules in a map,
/// and bookkeeps their existance with IncrementModuleDataInstantiateCount/DecrementModuleDataInstantiateCount calls.
///
public class ModuleManager : RegistrySingleton<ModuleManager>
{
	private Dictionary<int, int> instantiatedModuleDataCounts = new Dictionary<int, int>();
	private Dictionary<int, ModuleData> instantiatedModuleDatas = new Dictionary<int, ModuleData>();

	public static bool IncrementModuleDataInstantiateCount(int uId)
	{
		ModuleData moduleData;
		if (!instance.instantiatedModuleDatas.TryGetValue(uId, out moduleData))
		{
			// The uid is not in the dictionary yet, so this is the database item, or null if the
			// database has none.
			ModuleData originalModuleData = ModuleManager.GetModule(uId);

			// A null entry marks the uid as being instantiated. While it is there, another
			// increment for the same uid returns false, and GetModule returns null.
			instance.instantiatedModuleDatas[uId] = null;

			// The variable is passed by ref, so the value stored on the next line is whatever the
			// call leaves in it.
			InternalConfigUtils.InstantiateAsChild(instance, ref originalModuleData);
			instance.instantiatedModuleDatas[uId] = originalModuleData;

			instance.instantiatedModuleDataCounts[uId] = 1;
		}
		else
		{
			// The copy is still being made, so the count is not raised and the caller gets false.
			if (moduleData == null)
			{
				return false;
			}

			instance.instantiatedModuleDataCounts[uId] += 1;
		}

		return true;
	}

	public static void DecrementModuleDataInstantiateCount(int uId)
	{
		ModuleData moduleData;
		// An uncounted uid only logs a warning. The "X" format prints the uid in hex.
		if (!instance.instantiatedModuleDatas.TryGetValue(uId, out moduleData))
		{
			Logging.Logger.Warning<GameLog>(GameLog.MANAGERS, "Too many decrements for module " + uId.ToString("X"));
			return;
		}

		// A null entry means instantiation is still running, so the decrement is ignored and the
		// count stays as it is.
		if (moduleData != null)
		{
			instance.instantiatedModuleDataCounts[uId] -= 1;

			if (instance.instantiatedModuleDataCounts[uId] == 0)
			{
				// Both dictionaries drop the uid here, so a later increment builds a new copy
				// starting from a count of 1.
				DestroyImmediate(instance.instantiatedModuleDatas[uId].gameObject);
				instance.instantiatedModuleDatas.Remove(uId);
				instance.instantiatedModuleDataCounts.Remove(uId);
			}
		}
	}

	public ModuleData _GetModule(int uid)
	{
		ModuleData instanceData;
		// This reads the static instance, not this, so calling it on any ModuleManager object
		// gives the same lookup.
		if (instance.instantiatedModuleDatas.TryGetValue(uid, out instanceData))
		{
			return instanceData;
		}

		ModuleData dbData = GameItemDatabase.GetItem<ModuleData>(uid);
		// This uses Unity's object bool check, so a destroyed item also counts as missing.
		if (!dbData)
		{
			Logging.Logger.Warning<GameLog>(GameLog.MANAGERS, "Failed to find Module with uid "+uid.ToString("X")+", returning null");
			return null;
		}
		return dbData;
	}

	public static ModuleData GetModule(int uid)
	{
		return instance._GetModule(uid);
	}
}
