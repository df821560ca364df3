/*
 * Links toggle buttons and optional close buttons to groups of popup panels, and keeps at most one
 * link open in currentLink. Panels are never deactivated to hide them: their TweenAlpha tweens in
 * group 1 play forward to show and backward to hide. When one link replaces another, panels the
 * two share are left alone, so they stay visible. Start sets every panel to faded-out before
 * anything opens. Changing currentLink through its setter also swaps the two button graphics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TUUIPopupWindowsController : MonoBehaviour
{
	private TUUIPopupWindowsController.ButtonToPanelLink _currentLink;

	public TUUIPopupWindowsController.ButtonToPanelLink[] buttonsToPanels;

	public GameObject showOnStartButton;

	/// <summary>
	/// Setting the link that is already current does nothing. Otherwise the old link's graphic
	/// plays toward unselected before the new link's plays toward selected.
	/// </summary>
	private TUUIPopupWindowsController.ButtonToPanelLink currentLink
	{
		get
		{
			return this._currentLink;
		}
		set
		{
			if (this._currentLink == value)
			{
				return;
			}
			if (this._currentLink != null)
			{
				this.ShowSelectedButtonGraphic(this._currentLink, false, false);
			}
			if (value != null)
			{
				this.ShowSelectedButtonGraphic(value, true, false);
			}
			this._currentLink = value;
		}
	}

	private void Start()
	{
		TUUIPopupWindowsController.ButtonToPanelLink[] array = this.buttonsToPanels;
		for (int i = 0; i < array.Length; i++)
		{
			TUUIPopupWindowsController.ButtonToPanelLink buttonToPanelLink = array[i];
			// The toggle button is hidden through OpenCloseButtonAndPanel, which also routes a
			// click through OnButtonClicked.
			if (buttonToPanelLink.startHidden)
			{
				this.OpenCloseButtonAndPanel(buttonToPanelLink.popupToggleButton, false);
			}
			// Panels are activated, then their fade plays backward, so each one starts hidden but
			// stays active.
			foreach (GameObject current in buttonToPanelLink.popupPanels)
			{
				NGUITools.SetActive(current, true);
				this.PlayTween(current, 1, false);
			}
			// reset rewinds both button graphics before they play toward unselected.
			this.ShowSelectedButtonGraphic(buttonToPanelLink, false, true);
		}
		// With no start button, currentLink is cleared so no link counts as open.
		if (this.showOnStartButton != null)
		{
			this.OnButtonClicked(this.showOnStartButton);
		}
		else
		{
			this.currentLink = null;
		}
	}

	private void OnLinkClicked(TUUIPopupWindowsController.ButtonToPanelLink link, bool ignoreButtonDeselect = false)
	{
		// Clicking the link that is already open closes it.
		if (link == this.currentLink)
		{
			foreach (GameObject current in link.popupPanels)
			{
				this.PlayTween(current, 1, false);
			}
			this.currentLink.buttonActive = false;
			this.currentLink = null;
			return;
		}
		if (this.currentLink != null)
		{
			// With ignoreButtonDeselect set, the open link's panels fade out and nothing is left
			// open.
			if (ignoreButtonDeselect)
			{
				foreach (GameObject linkPanel in this.currentLink.popupPanels)
				{
					this.PlayTween(linkPanel, 1, false);
				}
				this.currentLink.buttonActive = false;
				this.currentLink = null;
				return;
			}
			else
			{
				// Example: the open link has panels {A,B} and the new link has {B,C}. A fades out,
				// C fades in, and B is left visible.
				foreach (GameObject closingPanel in this.currentLink.popupPanels.Except(link.popupPanels))
				{
					this.PlayTween(closingPanel, 1, false);
				}
				foreach (GameObject openingPanel in link.popupPanels.Except(this.currentLink.popupPanels))
				{
					this.PlayTween(openingPanel, 1, true);
				}
				link.buttonActive = true;
			}
		}
		else if (!ignoreButtonDeselect)
		{
			foreach (GameObject newPanel in link.popupPanels)
			{
				this.PlayTween(newPanel, 1, true);
			}
			link.buttonActive = true;
		}
		// This is also reached when nothing was open and ignoreButtonDeselect is set: no panel
		// fades in, yet the link still becomes current.
		this.currentLink = link;
	}

	/// <summary>
	/// idx must be a valid index into buttonsToPanels. Closing a link that isn't open does nothing.
	/// Opening the link that is already open leaves its panels as they are.
	/// </summary>
	public void OpenClosePanel(int idx, bool active)
	{
		TUUIPopupWindowsController.ButtonToPanelLink buttonToPanelLink = this.buttonsToPanels[idx];
		if (buttonToPanelLink == null)
		{
			return;
		}
		if (buttonToPanelLink == this.currentLink && !active)
		{
			foreach (GameObject current in buttonToPanelLink.popupPanels)
			{
				this.PlayTween(current, 1, false);
			}
			this.currentLink.buttonActive = false;
			this.currentLink = null;
		}
		else if (this.currentLink != null && active)
		{
			foreach (GameObject closingPanel in this.currentLink.popupPanels.Except(buttonToPanelLink.popupPanels))
			{
				this.PlayTween(closingPanel, 1, false);
			}
			this.currentLink.buttonActive = false;
			foreach (GameObject openingPanel in buttonToPanelLink.popupPanels.Except(this.currentLink.popupPanels))
			{
				this.PlayTween(openingPanel, 1, true);
			}
			buttonToPanelLink.buttonActive = true;
			this.currentLink = buttonToPanelLink;
		}
		else if (this.currentLink == null && active)
		{
			foreach (GameObject newPanel in buttonToPanelLink.popupPanels)
			{
				this.PlayTween(newPanel, 1, true);
			}
			buttonToPanelLink.buttonActive = true;
			this.currentLink = buttonToPanelLink;
		}
	}

	/// <summary>
	/// active only sets the selected look on the button's TUUIButton and TUUIButtonScale. The panel
	/// itself toggles as for a click, so active=true on the open link closes it.
	/// </summary>
	public void OpenClosePanel(GameObject button, bool active)
	{
		TUUIButton[] components = button.GetComponents<TUUIButton>();
		TUUIButton[] array = components;
		for (int i = 0; i < array.Length; i++)
		{
			TUUIButton tUUIButton = array[i];
			tUUIButton.selected = active;
		}
		button.GetComponent<TUUIButtonScale>().selected = active;
		this.OnButtonClicked(button);
	}

	/// <summary>
	/// Toggle buttons are matched first. Close buttons are searched only when initiator is no
	/// toggle button.
	/// </summary>
	private void OnButtonClicked(GameObject initiator)
	{
		TUUIPopupWindowsController.ButtonToPanelLink buttonToPanelLink = Array.Find<TUUIPopupWindowsController.ButtonToPanelLink>(this.buttonsToPanels, (TUUIPopupWindowsController.ButtonToPanelLink p) => p.popupToggleButton == initiator);
		if (buttonToPanelLink != null)
		{
			this.OnLinkClicked(buttonToPanelLink, false);
		}
		else
		{
			buttonToPanelLink = Array.Find<TUUIPopupWindowsController.ButtonToPanelLink>(this.buttonsToPanels, (TUUIPopupWindowsController.ButtonToPanelLink p) => p.popupCloseButton == initiator);
			if (buttonToPanelLink != null)
			{
				foreach (GameObject current in buttonToPanelLink.popupPanels)
				{
					this.PlayTween(current, 1, false);
				}
				// The close path clears currentLink even if a different link was the open one.
				TUUIButton[] components = buttonToPanelLink.popupToggleButton.GetComponents<TUUIButton>();
				TUUIButton[] array = components;
				for (int i = 0; i < array.Length; i++)
				{
					TUUIButton tUUIButton = array[i];
					tUUIButton.selected = false;
				}
				buttonToPanelLink.popupToggleButton.GetComponent<TUUIButtonScale>().selected = false;
				buttonToPanelLink.buttonActive = false;
				this.currentLink = null;
			}
		}
	}

	public void OpenCloseButtonAndPanel(int idx, bool active, bool reset = false)
	{
		if (this.buttonsToPanels[idx] != null)
		{
			NGUITools.SetActive(this.buttonsToPanels[idx].popupToggleButton, active);
			this.buttonsToPanels[idx].popupToggleButton.GetComponent<TUUIButtonScale>().selected = active;
			// With reset and active false, OnLinkClicked closes whatever is open without opening
			// this link. Otherwise it toggles as a click would. Either way the graphic is then
			// forced to match active.
			if (reset)
			{
				this.OnLinkClicked(this.buttonsToPanels[idx], !active);
				this.ShowSelectedButtonGraphic(this.buttonsToPanels[idx], active, false);
			}
			else
			{
				this.OnLinkClicked(this.buttonsToPanels[idx], false);
				this.ShowSelectedButtonGraphic(this.buttonsToPanels[idx], active, false);
			}
		}
	}

	public void OpenCloseButtonAndPanel(GameObject button, bool active)
	{
		NGUITools.SetActive(button, active);
		button.GetComponent<TUUIButtonScale>().selected = active;
		this.OnButtonClicked(button);
	}

	/// <summary>
	/// Fades out the panels of every link, open or not. Each toggle button needs a TUUIButtonScale.
	/// </summary>
	public void HideAll()
	{
		TUUIPopupWindowsController.ButtonToPanelLink[] array = this.buttonsToPanels;
		for (int i = 0; i < array.Length; i++)
		{
			TUUIPopupWindowsController.ButtonToPanelLink buttonToPanelLink = array[i];
			foreach (GameObject current in buttonToPanelLink.popupPanels)
			{
				this.PlayTween(current, 1, false);
			}
			buttonToPanelLink.buttonActive = false;
			buttonToPanelLink.popupToggleButton.GetComponent<TUUIButtonScale>().selected = false;
		}
		this.currentLink = null;
	}

	/// <summary>
	/// Only TweenAlpha components in widgetHolder's children whose group matches are played.
	/// activate=true plays them forward.
	/// </summary>
	private void PlayTween(GameObject widgetHolder, int tweenGroup, bool activate)
	{
		UITweener[] componentsInChildren = widgetHolder.gameObject.GetComponentsInChildren<TweenAlpha>();
		UITweener[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			UITweener uITweener = array[i];
			if (uITweener.tweenGroup == tweenGroup)
			{
				uITweener.Play(activate);
			}
		}
	}

	private void ShowSelectedButtonGraphic(TUUIPopupWindowsController.ButtonToPanelLink link, bool active, bool reset)
	{
		if (link.popopButtonGraphic != null)
		{
			if (reset)
			{
				link.popopButtonGraphic.ResetToBeginning();
			}
			// The normal graphic plays opposite to the selected graphic, so one fades in while the
			// other fades out.
			link.popopButtonGraphic.Play(!active);
		}
		if (link.popupButtonGraphicSelected != null)
		{
			if (reset)
			{
				link.popupButtonGraphicSelected.ResetToBeginning();
			}
			link.popupButtonGraphicSelected.Play(active);
		}
	}

	/// <summary>
	/// Inspector-set pairing of a toggle button, an optional close button and its panels.
	/// </summary>
	[Serializable]
	public class ButtonToPanelLink
	{
		public GameObject popupToggleButton;

		public GameObject popupCloseButton;

		public TweenAlpha popopButtonGraphic;

		public TweenAlpha popupButtonGraphicSelected;

		/// <summary>
		/// Links may share panels; the Except calls that switch links rely on this to keep shared
		/// panels shown.
		/// </summary>
		public List<GameObject> popupPanels;

		public bool buttonActive;

		public bool startHidden;
	}
}
