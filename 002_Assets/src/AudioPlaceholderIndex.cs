/*
 * Groups placeholders into lists keyed by bundle name. Add skips placeholders with no bundle name
 * and ones already listed, and can log an error when members of the same list share a prefab name.
 * Remove takes the name explicitly, because the caller passes the name the placeholder was indexed
 * under, and it drops lists that become empty.
 */
using UnityEngine;
using System.Collections.Generic;

using Logging;

public class AudioPlaceholderIndex
{
	public Dictionary<string, List<AudioPlaceholder>> byBundleName = new Dictionary<string, List<AudioPlaceholder>>();

	public void Add (AudioPlaceholder placeholder, bool reportIfAlreadyPresent)
	{
		if (string.IsNullOrEmpty(placeholder.BundleName))
			return;
		
		// Slashes become underscores, so "a/b" and "a_b" share one list; Remove applies the same
		// mapping to find it.
		string key = placeholder.BundleName.Replace('/', '_');
		
		List<AudioPlaceholder> list;
		
		if (!byBundleName.TryGetValue(key, out list))
		{
			list = new List<AudioPlaceholder>();
			byBundleName.Add(key, list);
		}
		
		if (list.Contains(placeholder))
			return; // already registered
		
		list.Add(placeholder);
		
		if (reportIfAlreadyPresent)
		{
			List<AudioPlaceholder> samePrefabName = list.FindAll(p => p.prefabName == placeholder.prefabName);
			
			// On the second match the first placeholder is logged too; each later match logs only
			// the newcomer with its count, so the third logs "3".
			if (samePrefabName.Count == 2)
			{
				Logger.ErrorConcat(LibraryLog.FABRIC_EXTENSIONS, "Multiple AudioPlaceholders exist with Bundle Name \"", placeholder.BundleName, "\" and Prefab Name \"", placeholder.prefabName, "\". 1: ", PrefabHelper.GetRootIfPrefab(samePrefabName[0]));
			}
			
			if (samePrefabName.Count >= 2)
			{
				Logger.ErrorConcat(LibraryLog.FABRIC_EXTENSIONS, "Multiple AudioPlaceholders exist with Bundle Name \"", placeholder.BundleName, "\" and Prefab Name \"", placeholder.prefabName, "\". ", samePrefabName.Count, ": ", PrefabHelper.GetRootIfPrefab(placeholder));
			}
		}		
	}

	public void Remove (AudioPlaceholder placeholder, string bundleName)
	{
		if (string.IsNullOrEmpty(bundleName))
			return;

		bundleName = bundleName.Replace('/', '_');
		
		List<AudioPlaceholder> list;
		
		if (byBundleName.TryGetValue(bundleName, out list))
		{
			list.Remove(placeholder);
			
			if (list.Count == 0)
			{
				byBundleName.Remove(bundleName);
			}
		}
	}
}
