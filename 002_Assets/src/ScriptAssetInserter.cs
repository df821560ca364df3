/*
 * Walks a script instance and its prefab counterpart in parallel, guided by a precomputed field
 * tree, and copies non-null prefab values into the instance. A field without children is copied
 * directly. A field with children leads into the nested object, and an array field copies its
 * elements or recurses into each element pair. A null container, a null element or a length
 * mismatch is logged against owner; that field or element is skipped and the walk goes on with the
 * rest.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Logging;

internal static class ScriptAssetInserter
{
	/// <summary>
	/// owner is used only as log context; at each recursion instance and instanceFromPrefab move
	/// one level down and fields becomes that field's children.
	/// </summary>
	internal static void InsertAssetsIntoScriptObjectRecursive(UnityEngine.Object owner, object instance, object instanceFromPrefab, AttributedFieldCache<StreamedAssetAttribute>.Field[] fields, int sequenceId)
	{
		foreach (AttributedFieldCache<StreamedAssetAttribute>.Field f in fields)
		{
			// Only the first attribute's SequenceId is checked, and fields with a null attribute
			// array pass in every sequence. Example: a field marked StreamedAsset(1) is skipped
			// when sequenceId is 0.
			if (f.attributes != null && f.attributes[0].SequenceId != sequenceId)
			{
				continue;
			}

			if (f.isArray)
			{
				IList instanceCollection = (IList)f.field.GetValue(instance);
				IList prefabCollection = (IList)f.field.GetValue(instanceFromPrefab);

				if (prefabCollection == null)
				{
					Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": array " + f.field.DeclaringType.CSharpName() + "." + f.field.Name + " is null in the streamed prefab - this shouldn't be possible!");
				}
				else if (instanceCollection == null)
				{
					Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": can't stream assets into array ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, " - it has been set to null!");
				}
				else
				{
					int collectionLength = instanceCollection.Count;
					// Elements are paired by index, so differing lengths leave the whole instance
					// array untouched.
					if (collectionLength != prefabCollection.Count)
					{
						Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": can't stream assets into array ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, " - prefab array length is ", prefabCollection.Count, " but instance array length has been changed to ", collectionLength, "!");
					}
					else
					{
						// Leaf elements: null prefab entries are skipped so they don't overwrite
						// the instance's entries.
						if (f.children == null)
						{
							for (int i = 0; i < collectionLength; i++)
							{
								object o = prefabCollection[i];
								if (o != null)
								{
									instanceCollection[i] = o;
								}
							}
						}
						else
						{
							// Both element objects must exist to recurse; a null on either side is
							// logged for that index and the loop continues.
							for (int i = 0; i < collectionLength; i++)
							{
								object o = instanceCollection[i];
								object prefabValue = prefabCollection[i];
								if (prefabValue == null)
								{
									Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": array element ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, "[", i, "] is null in the streamed prefab - this shouldn't be possible!");
								}
								else if (o == null)
								{
									Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": can't stream assets into array element ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, "[", i, "] - it has been set to null!");
								}
								else
								{
									InsertAssetsIntoScriptObjectRecursive(owner, o, prefabValue, f.children, sequenceId);
								}
							}
						}
					}
				}
			}
			else // individual value
			{
				// A null prefab value leaves the instance field as it was.
				if (f.children == null)
				{
					// simple value (Texture2D, Animation, etc.)
					object val = f.field.GetValue(instanceFromPrefab);
					if (val != null)
					{
						f.field.SetValue(instance, val);
					}
				}
				else
				{
					// The nested object is filled in place and the field itself is never
					// reassigned, so both sides must already hold an object.
					object instanceContents = f.field.GetValue(instance);
					object prefabContents = f.field.GetValue(instanceFromPrefab);
					if (prefabContents == null)
					{
						Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": nested object ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, " is null in the streamed prefab - this shouldn't be possible!");
					}
					else if (instanceContents == null)
					{
						Logger.ErrorConcat(GameEngineLog.PREFAB_ASSET_STREAMING, owner, ": can't stream assets into nested object ", f.field.DeclaringType.CSharpName(), ".", f.field.Name, " - it has been set to null!");
					}
					else
					{
						InsertAssetsIntoScriptObjectRecursive(owner, instanceContents, prefabContents, f.children, sequenceId);
					}
				}
			}
		}
	}
}
