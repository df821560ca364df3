/*
 * Drives a tab strip. Each tab pairs a UIToggle with objects to show or hide and objects whose
 * tweens play forward or back. Selection state is mirrored into TUUIDataStore under
 * dataStoreCategory. Start hooks OnTabClicked to every toggle. Each change works out which toggle
 * fired, finds its tab, and selects or deselects that tab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class TUUIToggleTabController : MonoBehaviour
{
	[Serializable]
	public class TabToggle
	{
		public UIToggle toggle;
		public GameObject[] elementsToToggle;
		public GameObject[] animatedElements;
		public int tweenGroup;
	}

	public TabToggle[] tabs;

	public string dataStoreCategory;

    public bool useSetActive = true;

	private int m_group;

	private void Start()
	{
		// tabs needs at least one entry. The first tab's group is the one later used to look up
		// the active toggle.
		m_group = tabs[0].toggle.group;
		foreach (TabToggle tabToggle in tabs)
		{
			EventDelegate.Add(tabToggle.toggle.onChange, OnTabClicked);
		}
	}

	private void Destroy()
	{
		foreach (TabToggle tabToggle in tabs)
		{
			EventDelegate.Remove(tabToggle.toggle.onChange, OnTabClicked);
		}
	}

	public void OnTabClicked()
	{
		// UIToggle.current is set while NGUI notifies onChange. When it is null, the active toggle
		// of the group is used, and group 0 gives nothing to look up.
		UIToggle clickedToggle = UIToggle.current;
		if (clickedToggle == null)
		{
			if (m_group == 0)
			{
				return;
			}
			clickedToggle = UIToggle.GetActiveToggle(m_group);
			if (clickedToggle == null)
			{
				return;
			}
		}

		// The tab is found by matching the toggle reference.
		TabToggle tab = tabs.Where(tabToggle => tabToggle.toggle == clickedToggle).FirstOrDefault();

		if (clickedToggle.value)
		{
			SelectTab(tab);
		}
		else
		{
			DeselectTab(tab);
		}
	}

	private void SelectTab(TabToggle tab)
	{
		// Example: category "Shop" and toggle "Weapons" set "Shop.Weapons.Selected" to true and
		// "Shop.SelectedTab" to "Weapons".
		TUUIDataStore.instance.SetValue(dataStoreCategory + "." + tab.toggle.name + ".Selected", true);
		TUUIDataStore.instance.SetValue(dataStoreCategory + ".SelectedTab", tab.toggle.name);
        // With useSetActive off, elementsToToggle keep their state and only the tweens run.
        if (useSetActive)
        {
            foreach (GameObject element in tab.elementsToToggle)
            {
                NGUITools.SetActive(element, true);
            }
        }

		foreach (GameObject element in tab.animatedElements)
		{
			// Unity's bool conversion skips null or destroyed entries.
			if ((bool)element)
			{
				UITweener[] tweeners = element.GetComponentsInChildren<UITweener>();
				foreach (UITweener tweener in tweeners)
				{
					// Only tweens in the tab's tweenGroup play; other tweens in the children are
					// left alone.
					if (tweener.tweenGroup == tab.tweenGroup)
					{
						tweener.PlayForward();
					}
				}
			}
		}
	}

	private void DeselectTab(TabToggle tab)
	{
		TUUIDataStore.instance.SetValue(dataStoreCategory + "."+ tab.toggle.name + ".Selected", false);
		// SelectedTab is cleared to an empty string, whichever tab it last named.
		TUUIDataStore.instance.SetValue(dataStoreCategory + ".SelectedTab", string.Empty);
        if (useSetActive)
        {
            foreach (GameObject element in tab.elementsToToggle)
            {
                NGUITools.SetActive(element, false);
            }
        }

		foreach (GameObject element in tab.animatedElements)
		{
			if ((bool)element)
			{
				UITweener[] tweenAlphas = element.GetComponentsInChildren<UITweener>();
				foreach (UITweener tweenAnimation in tweenAlphas)
				{
					if (tweenAnimation.tweenGroup == tab.tweenGroup)
					{
						tweenAnimation.PlayReverse();
					}
				}
			}
		}
	}
}
