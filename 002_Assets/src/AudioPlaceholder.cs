/*
 * Keeps each enabled placeholder listed in the shared static index under its bundle name, and
 * counts references to its audio. The first AddReference loads the prefab as an asset under the
 * FabricComponent on the parent object. When ReleaseReference brings the count back to zero, a
 * coroutine waits for that component to stop being active and then unloads it. The bundle name
 * can't change while references are held.
 */
using Fabric;
using System.Collections;
using System.Collections.Generic;
using Logging;
using UnityEngine;

[AddComponentMenu("Fabric/Loading/Audio Placeholder")]
[ExecuteInEditMode]
public class AudioPlaceholder : MonoBehaviour
{
	[SerializeField]
	private string bundleName;

	public string prefabName;
	
	private int refCount = 0;
	internal FabricComponent loadedComponent = null;

	public static readonly AudioPlaceholderIndex index = new AudioPlaceholderIndex();

	public string BundleName
	{
		get
		{
			return bundleName;
		}
		
		set
		{
			bundleName = value;

			ReindexMe();
		}
	}

	/// <summary>
	/// The name this object was last indexed under, so UnindexMe finds the right list even after
	/// bundleName has changed.
	/// </summary>
	private string lastIndexedBundleName;

	private void IndexMe ()
	{
		index.Add(this, Application.isPlaying);
		lastIndexedBundleName = bundleName;
	}

	private void UnindexMe ()
	{
		index.Remove(this, lastIndexedBundleName);
		lastIndexedBundleName = null;
	}

	void OnEnable ()
	{
		IndexMe();
	}

	void OnDisable ()
	{
		UnindexMe();
	}

	public void ReindexMe ()
	{
		if (refCount > 0)
		{
			Logger.ErrorConcat(LibraryLog.FABRIC_EXTENSIONS, this, ": can't update Bundle Name while audio is loaded!");
			// Rolls back the setter's change, so the loaded asset stays under the name it is
			// indexed by.
			bundleName = lastIndexedBundleName;
		}
		else if (enabled && gameObject.activeInHierarchy)
		{
			UnindexMe();
			IndexMe();
		}
	}

	internal void AddReference (GameObject audioPrefab)
	{
		if (audioPrefab != null && !loadedComponent)
		{
			Transform parent = transform.parent;
			FabricComponent component = parent ? parent.GetComponent<FabricComponent>() : null;

			if ( component )
			{
				loadedComponent = FabricManager.Instance.LoadAsset(audioPrefab, component);
			}
			else
			{
				Logger.ErrorConcat(LibraryLog.FABRIC_EXTENSIONS, this, " must be under a GameObject with a Fabric component attached.");
			}
		}
	
		refCount++;
	}

	internal void ReleaseReference ()
	{
		if (refCount == 0)
		{
			Logger.ErrorConcat(LibraryLog.FABRIC_EXTENSIONS, this, ": no reference to release!");
		}
		else
		{
			refCount--;
	
			if (refCount == 0 && loadedComponent)
			{
				StartCoroutine(UnloadWhenStopped());
			}
		}
	}

	IEnumerator UnloadWhenStopped ()
	{
		while ( true )
		{
			if (!loadedComponent)
				yield break;
			
			// A reference taken while waiting cancels the unload, and AddReference then reuses the
			// still-loaded component.
			if (refCount > 0)
				yield break;
			
			if (loadedComponent.IsComponentActive())
			{
				yield return null;
			}
			else
			{
				FabricManager.Instance.UnloadAsset(loadedComponent, true);
				loadedComponent = null;
				yield break;
			}
		}
	}
}
