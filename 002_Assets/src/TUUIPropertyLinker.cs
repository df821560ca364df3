/*
 * Copies one field of the local user's account or character property holder into TUUIDataStore
 * under m_UIValuePath. Start waits frame by frame for the owner's NetworkUserClientState,
 * registers a change handler for m_Property, and then pushes the field's current value, read by
 * reflection. Later changes arrive through PropertyChanged and are written with the same type
 * mapping in SetValue. OnDestroy removes the handler.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Text;
using Logging;
using UnityEngine;

public class TUUIPropertyLinker : MonoBehaviour
{
	private IEnumerator Start()
	{
		NetworkUserClientState networkUserClientState;
		// The loop yields before it tests, so at least one frame passes even when the state
		// component already exists.
		do
		{
			networkUserClientState = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser.GetComponent<NetworkUserClientState>();
			yield return null;
		}
		while (networkUserClientState == null);
		PropertySystem.PropertyHolder container;
		
		if (this.m_ContainerType == TUUIPropertyLinker.EPropertyContainer.Account)
		{
			container = networkUserClientState.Account;
		}
		else
		{
			container =  networkUserClientState.Character;
		}
		
		this.m_Container = container;
		// The handle is kept because OnDestroy needs it to remove the handler.
		this.m_PropertyChangeHandlerHandle = this.m_Container.AddChangeHandler(this.m_Property, new PropertySystem.PropertyChangedHandler(this.PropertyChanged));
		// m_Property must name a public instance field on the holder's runtime type; otherwise
		// GetField returns null and this read fails.
		this.SetValue(this.m_Container.GetType().GetField(this.m_Property).GetValue(this.m_Container));
		yield break;
	}

	private void OnDestroy()
	{
		// m_Container is set only once Start reaches that point; if the object is destroyed
		// earlier, there is no handler to remove.
		if (this.m_Container != null)
		{
			this.m_Container.RemoveChangeHandler(this.m_PropertyChangeHandlerHandle);
			this.m_Container = null;
		}
	}

	/// <summary>
	/// Uses only the new value; the tree node, the path and the previous value are ignored.
	/// </summary>
	private void PropertyChanged(object idTreeNode, StringBuilder relativePath, object previousValue, object newValue)
	{
		this.SetValue(newValue);
	}

	private void SetValue(object value)
	{
		if (value is float)
		{
			TUUIDataStore.instance.SetValue<float>(this.m_UIValuePath, (float)value);
		}
		else if (value is int || value is Enum)
		{
			TUUIDataStore.instance.SetValue<int>(this.m_UIValuePath, (int)value);
		}
		else if (value is string)
		{
			TUUIDataStore.instance.SetValue<string>(this.m_UIValuePath, (string)value);
		}
		else if (value is bool)
		{
			TUUIDataStore.instance.SetValue<bool>(this.m_UIValuePath, (bool)value);
		}
		else
		{
			// Values of any other type are not written to the store; an error naming the type is
			// logged instead.
			Logger.Error<GameLog>(GameLog.INTERFACES, new object[]
			{
				"Value is of unsupported type - " + value.GetType()
			});
		}
	}

	[SerializeField]
	private TUUIPropertyLinker.EPropertyContainer m_ContainerType;

	/// <summary>
	/// Field name on the holder, used both as the change-handler key and for the reflective read.
	/// </summary>
	[SerializeField]
	private string m_Property;

	/// <summary>
	/// Key in TUUIDataStore that receives the value.
	/// </summary>
	[SerializeField]
	private string m_UIValuePath;

	private PropertySystem.PropertyChangeListener m_PropertyChangeHandlerHandle;

	private PropertySystem.PropertyHolder m_Container;

	public enum EPropertyContainer
	{
		Account,
		Character
	}
}
