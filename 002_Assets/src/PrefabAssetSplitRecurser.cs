using System;
using System.Linq;
using UnityEngine;
using Logging;

public static class PrefabAssetSplitRecurser
{
	/// <summary>
	/// Gets all the information about the immediate state of a (usually just-instantiated) object that
	/// might be necessary to set up a full GameObject from a stripped prefab copy of it.
	/// Info is recursively stored for all children, but only for the immediate object.
	/// </summary>
	public static GameObjectState GetStrippedObjectState(Transform tr)
	{
		GameObjectState info = new GameObjectState();
		info.name = tr.gameObject.name;
		info.gameObject = tr.gameObject;
		// Destroyed or missing-script components show up as null entries in this array.
		info.components = tr.GetComponents<Component>();	// pulls back some nulls
		info.children = new GameObjectState[tr.childCount];
		for (int i = 0; i < info.children.Length; i++)
		{
			info.children[i] = GetStrippedObjectState(tr.GetChild(i));
		}
		return info;
	}

	/// <summary>
	/// This function steps recursively through the (stored) structure of an instantiated object
	/// and its (usually stripped) prefab in PrefabAssetStreamer.InstantiateAndStreamAsset().
	/// </summary>
	/// <param name="serverObj">a serialized version of the structure of the full object as it was instantiated on the server, including a reference to the local instance</param>
	/// <param name="prefab">the local (usually stripped) copy to merge the object's values into</param>
	/// <param name="onAddChild">used to do any extra work (for example, parent the objects) when merging each pair of objects</param>
	/// <param name="onAddComponent">used to do any extra work when merging each pair of components</param>
	public static void RecurseIntoFullPrefab(GameObjectState serverObj, Transform prefab, Action<GameObject, GameObject> onAddChild, Action<Component, Component> onAddComponent)
	{
		// A state with no GameObject skips component matching, but its children are still walked.
		if (serverObj.gameObject != null)
		{
			/* 1. At this hierarchy level, match up components based on position. */
			if (onAddChild != null)
			{
				onAddChild(serverObj.gameObject, prefab.gameObject);
			}

			Component[] serverComponents = serverObj.components;
			Component[] prefabComponents = prefab.GetComponents<Component>();
			// This index only moves forward through the recorded components, pairing them in order
			// with the prefab's. It starts at -1 so the first increment lands on 0.
			int serverCompsIndex = -1;	// keep track of our index into the server object components list, because comparing arrays is difficult
			for (int iPrefabComps = 0; iPrefabComps < prefabComponents.Length; iPrefabComps++)
			{
				Component prefabComponent = prefabComponents[iPrefabComps];
				Type prefabComponentType = prefabComponent.GetType();


				// Match components that already exist on server. Skip over a couple of special cases we don't care about
				// (also see similar loop in PrefabAssetStreamer.SplitIntoPrefabAsset())
				if (prefabComponentType == typeof(PrefabAssetScarecrow) || prefabComponentType == typeof(DestructionTracker))
				{
					continue;
				}


				// Saved so a failed match can restore it, leaving that recorded component free for
				// the next prefab component.
				int oldServerCompsIndex = serverCompsIndex;

				Component serverComponent = null;
				Type serverComponentType = null;
				serverCompsIndex++;
				for ( ; serverCompsIndex < serverComponents.Length; serverCompsIndex++)
				{
					serverComponent = serverComponents[serverCompsIndex];
					if (ReferenceEquals(serverComponent, null))
					{
						continue;
					}
					serverComponentType = serverComponent.GetType();

					// Streamer and tracker components on the recorded side have no stripped
					// counterpart, so they are skipped.
					if (serverComponentType == typeof(PrefabAssetStreamer) || serverComponentType == typeof(DestructionTracker))
					{
						continue;
					}
					break;
				}

				// Running off the end leaves the type null. That also counts as a mismatch and is
				// logged.
				if (serverComponentType != prefabComponentType)
				{
					Logger.ErrorConcatWithExplicitContext(prefab.gameObject, GameEngineLog.PREFAB_ASSET_STREAMING, "Mismatch: objComps[", serverCompsIndex, "] is ", serverComponentType != null ? serverComponentType.CSharpName() : "off end", ", prefabComps[", iPrefabComps, "] is ", prefabComponentType.CSharpName(), "!\n",
						"obj = \"", serverObj.gameObject, "\", objComps = ", CollectionUtil.ListToStringQuoted(serverComponents.Select(v => ReferenceEquals(v, null) ? null : v.GetType())), "\n",
						"prefab = \"", prefab.gameObject, "\", prefabComps = ", CollectionUtil.ListToStringQuoted(prefabComponents.Select(w => w.GetType())), "\n",
						"Try using the Prefab Asset Splitter window to regenerate the stripped prefab from the original. ",
						"If that doesn't help, then make sure PrefabAssetStreamer has a nice early script execution order. ",
						"Failing that, maybe PrefabAssetSplitRecurser is buggy.");

					// We'll have to carry on blind.
					serverCompsIndex = oldServerCompsIndex;
					continue;
				}
				
				// Null entries are among those noted in GetStrippedObjectState.
				if (serverComponent == null)
				{
					// Rare, but possible
					continue;
				}

	
				/* 2. Given a Component and a new active parent gameObject,
				 * insert any non-instance info from the component into the new active gameObject */
				if (onAddComponent != null)
				{
					onAddComponent(serverComponent, prefabComponent);
				}
			}
		}


		// Collect children in a list for faster access
		Transform[] prefabChildren = new Transform[prefab.childCount];
		for (int i = 0; i < prefabChildren.Length; i++)
		{
			prefabChildren[i] = prefab.GetChild(i);
		}
		// A count mismatch is only logged. Matching then falls back to names.
		if (serverObj.children.Length != prefabChildren.Length)
		{
			Logger.ErrorConcatWithExplicitContext(prefab.gameObject, GameEngineLog.PREFAB_ASSET_STREAMING, "Mismatch: prefab has ", prefabChildren.Length, " child(ren) but object had ", serverObj.children.Length, " at instantiation time!\n",
				"obj = \"", serverObj.gameObject, "\", objectChildren = ", CollectionUtil.ListToStringQuoted(serverObj.children.Select(x => x.name)), "\n",
				"prefab = \"", prefab.gameObject, "\", prefabChildren = ", CollectionUtil.ListToStringQuoted(prefabChildren.Select(y => y.gameObject.name)), "\n",
				"Try using the Prefab Asset Splitter window to regenerate the stripped prefab from the original. ",
				"If that doesn't help, then make sure PrefabAssetStreamer has a nice early script execution order. ",
				"Failing that, maybe PrefabAssetSplitRecurser is buggy.");
		}


		// If children arrays match fully, use the original order using an optimized codepath.
		// If not, go through hoops to try to match them up.
		for (int i = 0; i < prefabChildren.Length; i++)
		{
			Transform prefabChild = prefabChildren[i];
			string prefabChildName = prefabChild.gameObject.name;	// store it

			GameObjectState serverChild = null;
			// When the counts match, children pair by position, provided their names agree.
			if (serverObj.children.Length == prefabChildren.Length)
			{
				serverChild = serverObj.children[i];

				if (serverChild.name != prefabChildName)
				{
					Logger.ErrorConcatWithExplicitContext(prefabChild.gameObject, GameEngineLog.PREFAB_ASSET_STREAMING, "Mismatch: prefabChildren[", i, "].name == \"", prefabChildName, "\" but ",
						"objectChildren[", i, "].name was \"", serverChild.name, "\" at instantiation time!\n",
						"obj = \"", serverObj.gameObject, "\", objectChildren = ", CollectionUtil.ListToStringQuoted(serverObj.children.Select(z => z.name)), "\n",
						"prefab = \"", prefab.gameObject, "\", prefabChildren = ", CollectionUtil.ListToStringQuoted(prefabChildren.Select(aa => aa.gameObject.name)), "\n",
						"Try using the Prefab Asset Splitter window to regenerate the stripped prefab from the original. ",
						"If that doesn't help, then make sure PrefabAssetStreamer has a nice early script execution order. ",
						"Failing that, maybe PrefabAssetSplitRecurser is buggy.");
					serverChild = null;
				}
			}

			if (serverChild == null)
			{
				// Fallback by name. Zero or several candidates are ambiguous, and that prefab
				// child is skipped with its whole subtree.
				GameObjectState[] candidates = serverObj.children.Where(state => state.name == prefabChildName).ToArray();
				if (candidates.Length == 1)
				{
					serverChild = candidates[0];
				}
				else
				{
					Logger.ErrorConcatWithExplicitContext(prefabChild.gameObject, GameEngineLog.PREFAB_ASSET_STREAMING, "Mismatch: prefabChildren[", i, "].name == \"", prefabChildName, "\" but ", candidates.Length, " objectChildren have that name!" );
					continue;
				}
			}

			RecurseIntoFullPrefab(serverChild, prefabChild, onAddChild, onAddComponent);
		}
	}

	/// <summary>
	/// Stores all the information about the immediate state of a GameObject and the ordering of its children.
	/// Used to look through the local copy of a stripped prefab while creating a full prefab.
	/// </summary>
	public class GameObjectState
	{
		/// <summary>
		/// Name of the object from UnityEngine.Object.name.
		/// </summary>
		public string name;

		/// <summary>
		/// The instance that made up the object, if possible to get it from a serialized state,
		/// or null if on a client machine.
		/// </summary>
		public GameObject gameObject;

		/// <summary>
		/// All the components on the object, from GameObject.GetComponents().
		/// </summary>
		public Component[] components;

		/// <summary>
		/// All the children of the object, instances of GameObjectState themselves.
		/// </summary>
		public GameObjectState[] children;
	}
}
