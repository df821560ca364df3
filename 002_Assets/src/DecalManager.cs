/*
 * Keeps a capped list of live decals for each category, in spawn order, and parents every spawned
 * decal under one root object created on first use. AddDecal spawns, initialises and registers a
 * decal. RemoveDecal unregisters it and passes its object to PrefabPoolManager.Destroy; Decal
 * itself calls RemoveDecal when its lifetime ends or it goes offscreen.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DecalManager : RegistrySingleton<DecalManager> 
{
	public enum DecalCategory { Footprints, Combat, Misc };

	private GameObject m_RootObject;
	
	private Dictionary<DecalCategory, int> m_MaxDecals = new Dictionary<DecalCategory, int>() 
	{
		{ DecalCategory.Footprints, 80 },
		{ DecalCategory.Combat, 60 },
		{ DecalCategory.Misc, 50 },
	};
	
	private Dictionary<DecalCategory, List<Decal>> m_DecalDictionary = new Dictionary<DecalCategory, List<Decal>>() 
	{
		{ DecalCategory.Footprints, new List<Decal>() },
		{ DecalCategory.Combat, new List<Decal>() },
		{ DecalCategory.Misc, new List<Decal>() },
	};

	public static Dictionary<DecalCategory, List<Decal>> DecalDictionary
	{
		get { return instance.m_DecalDictionary; }
	}

	public static Dictionary<DecalCategory, int> MaxDecals
	{
		get { return instance.m_MaxDecals; }
	}

	private static GameObject RootObject
	{
		get
		{
			if (instance.m_RootObject == null)
			{
				instance.m_RootObject = new GameObject("_Decal Manager");
			}
			return instance.m_RootObject;
		}
	}
	
	public static Decal AddDecal (GameObject decalPrefab, RaycastHit hit, float? decalRotation = null)
	{
		GameObject decalObj = PrefabPoolManager.Instantiate(decalPrefab, hit.point, Quaternion.identity);
		Decal decalScript = decalObj.GetComponent<Decal>();
		if (decalScript == null)
		{
            Logging.Logger.Error(GameLog.VISUAL_EFFECT, "Attempted to place Decal '" + decalPrefab.name + "' but no decal component was present.");
			Destroy(decalObj);
			return null;
		}
		decalScript.transform.parent = RootObject.transform;
		if (decalRotation == null)
		{
			// Without an explicit rotation, each decal gets a random spin between 0 and 360
			// degrees.
			decalRotation = UnityEngine.Random.Range(0.0f, 360.0f);
		}
		
		decalScript.Init(hit, (float)decalRotation);
		
		// When a category is exactly at its cap, the oldest entry at index 0 is removed first;
		// with 80 footprints, the 81st evicts the first and the count stays 80.
		if (DecalDictionary[decalScript.m_Category].Count == MaxDecals[decalScript.m_Category])
		{
			RemoveDecal(DecalDictionary[decalScript.m_Category][0]);
		}
		
		DecalDictionary[decalScript.m_Category].Add(decalScript);
		
		return decalScript;
	}
	
	public static bool RemoveDecal (Decal decal)
	{
		// Remove returns false when the decal was not registered, but the object is destroyed
		// either way.
		bool removed = DecalDictionary[decal.m_Category].Remove(decal);
		PrefabPoolManager.Destroy(decal.gameObject);
		return removed;
	}
}
