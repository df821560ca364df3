/*
 * Copies asset references from a prefab's component onto the component of the same type on a live
 * object. Scripts go through ScriptAssetInserter, using the cached list of StreamedAssetAttribute
 * fields for their runtime type and filtered by sequence id. For Animation, MeshFilter,
 * MeshCollider, Renderer and SkinnedMeshRenderer, fixed asset properties are copied, and only in
 * sequence 0.
 */
global using PrefabAssetStreamerInsertions = PrefabAssetInserter;
using UnityEngine;
using System.Linq;
using Logging;

public static class PrefabAssetInserter
{
	/// <summary>
	/// Inserts assets from a prefab component into the same type of component on the object.
	/// </summary>
	public static void InsertAssetsForComponent(Component obj, Component prefab, int sequenceId)
	{
		if (obj is MonoBehaviour)
		{
			// Scripts: insert using the field list for their type
			AttributedFieldCache<StreamedAssetAttribute>.Field[] fields = StreamedAssetFieldCache.instance.ForType(obj.GetType());
			ScriptAssetInserter.InsertAssetsIntoScriptObjectRecursive(obj, obj, prefab, fields, sequenceId);
		}
		else if (sequenceId == 0) // not a MonoBehaviour
		{
			if (obj is Animation)
			{
				Animation objAnim = (Animation)obj;
				// The prefab is cast to the same type as obj, so the caller must pair components
				// of matching type or the cast throws.
				Animation prefabAnim = (Animation)prefab;

				// Each prefab clip is added under its state name; the default clip is replaced
				// only when the prefab has one.
				foreach (AnimationState animState in prefabAnim)
				{
					objAnim.AddClip(animState.clip, animState.name);
				}

				if (prefabAnim.clip != null)
				{
					objAnim.clip = prefabAnim.clip;
				}
			}
			else if (obj is MeshFilter)
			{
				MeshFilter objMeshFilter = (MeshFilter)obj;
				MeshFilter prefabMeshFilter = (MeshFilter)prefab;

				// Null prefab assets are skipped here and below, so a missing value never clears
				// what the object already holds.
				if (prefabMeshFilter.sharedMesh != null)
				{
					objMeshFilter.sharedMesh = prefabMeshFilter.sharedMesh;
				}
			}
			else if (obj is MeshCollider)
			{
				MeshCollider objMeshCollider = (MeshCollider)obj;
				MeshCollider prefabMeshCollider = (MeshCollider)prefab;

				if (prefabMeshCollider.sharedMesh != null)
				{
					objMeshCollider.sharedMesh = prefabMeshCollider.sharedMesh;
				}
			}
			else if (obj is Renderer)
			{
				Renderer objRenderer = (Renderer)obj;
				Renderer prefabRenderer = (Renderer)prefab;

				// An empty material array is treated the same as null and leaves the object's
				// materials alone.
				if (prefabRenderer.sharedMaterials != null && prefabRenderer.sharedMaterials.Length > 0)
				{
					objRenderer.sharedMaterials = prefabRenderer.sharedMaterials;
				}

				// A SkinnedMeshRenderer is also a Renderer, so it gets the materials above and its
				// mesh here.
				if (obj is SkinnedMeshRenderer)
				{
					SkinnedMeshRenderer objSmr = (SkinnedMeshRenderer)obj;
					SkinnedMeshRenderer prefabSmr = (SkinnedMeshRenderer)prefab;

					if (prefabSmr.sharedMesh != null)
					{
						objSmr.sharedMesh = prefabSmr.sharedMesh;
					}
				}
			}
		}
	}
}
