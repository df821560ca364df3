/*
 * Popup list that can be filled from one newline-separated string. It keeps a child label in step
 * with the selection by hooking the label's SetCurrentSelection to onChange in Awake and unhooking
 * it in OnDestroy.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TUUIPopupList : UIPopupList
{
	private UILabel m_selectionLabel;

	public string itemsAsString
	{
		set
		{
			// Assigning null leaves the list empty.
			this.items.Clear();
			if (value != null)
			{
				// Empty lines are dropped, so "A\n\nB" gives the two items A and B.
				string[] array = value.Split(new char[]
				{
					'\n'
				}, StringSplitOptions.RemoveEmptyEntries);
				foreach (string item in array)
				{
					this.items.Add(item);
				}
				if (string.IsNullOrEmpty(value) || !this.items.Contains(value))
				{
					value = ((this.items.Count <= 0) ? string.Empty : this.items[0]);
				}
			}
		}
	}

	private void Awake()
	{
		this.m_selectionLabel = base.GetComponentInChildren<UILabel>();
		if (this.m_selectionLabel != null)
		{
			EventDelegate.Add(this.onChange, new EventDelegate.Callback(this.m_selectionLabel.SetCurrentSelection));
		}
	}

	private void OnDestroy()
	{
		if (this.m_selectionLabel != null)
		{
			EventDelegate.Remove(this.onChange, new EventDelegate.Callback(this.m_selectionLabel.SetCurrentSelection));
		}
	}
}
