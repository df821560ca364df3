/*
 * Action that writes value to the UIDataStore entry at path; it does not call SetComplete.
 */
using UnityEngine;

public abstract class TutorialSetUIDataStoreValue<T> : TutorialActionComponent
{
	public T value;
	public string path;

	public override void DoActions(GameObject a, params object[] data)
	{
		UIDataStore.instance.SetValue(path, value);
	}
}
