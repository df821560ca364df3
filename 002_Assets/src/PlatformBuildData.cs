/*
 * Keeps a per-platform list of supported and current app build numbers in a Unity asset. Get scans
 * the list in order and returns the first entry for a platform, or null when none matches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public class PlatformBuildData : ScriptableObject
{
	[Serializable]
	public class PlatformBuildDataItem
	{
		public BuildPlatform platform;

		public int supportedAppBuildNumber;

		public int currentAppBuildNumber;
	}

	public List<PlatformBuildData.PlatformBuildDataItem> platformData = new List<PlatformBuildData.PlatformBuildDataItem>();

	public PlatformBuildData.PlatformBuildDataItem Get(BuildPlatform platform)
	{
		List<PlatformBuildData.PlatformBuildDataItem>.Enumerator enumerator = this.platformData.GetEnumerator();
		{
			while (enumerator.MoveNext())
			{
				PlatformBuildData.PlatformBuildDataItem current = enumerator.Current;
				if (current.platform == platform)
				{
					return current;
				}
			}
		}
		return null;
	}
}
