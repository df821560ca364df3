/*
 * Turns NGUI input messages on a UI object into TUUITooltipSceneEvent dispatches that show or hide
 * the tooltip scene given by tooltipSceneID. onHover, onClick and onRightClick choose which inputs
 * can show it. Releases or drags off the object, disabling and destroying can hide it. isShown
 * records whether the last dispatch was a show. Both Groundbridge styles ask the receiver to keep
 * its current initiator. Plain Groundbridge dispatches nothing for players whose tier value is
 * below 3.
 */
using UnityEngine;
using Assets.Scripts.Game.Events.Systems;

public class TUUITooltipSource : MonoBehaviour
{
	public int tooltipSceneID;

	public PopupStyle type;

	public string[] dataStoreStrings;

	public int m_xOffset;

	public int m_yOffset;

	public bool onHover = true;

	public bool onClick;

	public bool onRightClick;

	public bool onDoubleClick;

	public bool onSelect;

	private bool isShown;

	public bool ignoreOnDisableEvent = true;

	public bool ignoreOnDestroyEvent;

	/// <summary>
	/// Any int is cast to PopupStyle without a range check.
	/// </summary>
	public int typeInt
	{
		get
		{
			return (int)this.type;
		}
		set
		{
			this.type = (PopupStyle)value;
		}
	}

	private void Start()
	{
	}

	private void OnTooltip(bool show)
	{
		if (this.onHover && base.enabled)
		{
			if (!show)
			{
				// Hiding is skipped while the pointer still rests on this object.
				if (UICamera.hoveredObject != base.gameObject)
				{
					this.ShowTooltip(false);
				}
			}
			else
			{
				this.ShowTooltip(true);
			}
		}
	}

	private void OnHover(bool show)
	{
		if (this.onHover && base.enabled)
		{
			// Acts only once a tooltip is already shown: hover-out hides it and hover-in re-sends
			// the show. The first show comes from OnTooltip.
			if (!show && this.isShown)
			{
				this.ShowTooltip(false);
			}
			else if (show && this.isShown)
			{
				this.ShowTooltip(true);
			}
		}
	}

	/// <summary>
	/// A release off the object hides the tooltip whatever the trigger flags say.
	/// </summary>
	private void OnPress(bool show)
	{
		if (!show)
		{
			if (UICamera.hoveredObject != base.gameObject)
			{
				this.ShowTooltip(false);
			}
		}
	}

	private void OnDrag(Vector2 delta)
	{
		if (UICamera.hoveredObject != base.gameObject)
		{
			this.ShowTooltip(false);
		}
	}

	public void OnRightClick()
	{
		if (this.onRightClick && base.enabled)
		{
			this.ShowTooltip(true);
		}
	}

	private void OnClick()
	{
		if (this.onClick && base.enabled)
		{
			this.ShowTooltip(true);
		}
	}

	private void OnDoubleClick()
	{
	}

	private void OnSelect(bool show)
	{
	}

	public void ShowTooltip(bool show)
	{
		if (base.enabled)
		{
			bool keepInitiator = false;
			if (this.type == PopupStyle.Groundbridge)
			{
				keepInitiator = true;
				GameObject localUser = IGameUI.GetLocalUser();
				GameModeTier matchmakingTierForPlayer = localUser.GetComponent<UserGameModeFilter>().GetMatchmakingTierForPlayer();
				// This early return also blocks hide events for players under tier 3.
				if ((int)matchmakingTierForPlayer < 3)
				{
					return;
				}
			}
			if (this.type == PopupStyle.GroundbridgeTier)
			{
				keepInitiator = true;
			}
			TUUITooltipSceneEvent tooltipEvent = new TUUITooltipSceneEvent();
			tooltipEvent.tooltipSceneID = this.tooltipSceneID;
			// A hide event carries only the scene ID and show=false.
			if (show)
			{
				tooltipEvent.initiator = base.gameObject;
				tooltipEvent.type = this.type;
				tooltipEvent.dataStoreStrings = this.dataStoreStrings;
				tooltipEvent.m_xOffset = this.m_xOffset;
				tooltipEvent.m_yOffset = this.m_yOffset;
				tooltipEvent.keepCurrentInitiator = keepInitiator;
				this.isShown = true;
			}
			else
			{
				this.isShown = false;
			}
			tooltipEvent.show = show;
			EventDispatcher.instance.DispatchEvent(tooltipEvent, true);
		}
	}

	/// <summary>
	/// Same as ShowTooltip, which checks enabled itself.
	/// </summary>
	public void ExternalShowTooltip(bool show)
	{
		if (base.enabled)
		{
			this.ShowTooltip(show);
		}
	}

	/// <summary>
	/// ignoreOnDisableEvent defaults to true, so disabling normally sends no hide.
	/// </summary>
	private void OnDisable()
	{
		if (this.ignoreOnDisableEvent)
		{
			return;
		}
		this.ShowTooltip(false);
	}

	/// <summary>
	/// A hide is sent only if the component is still enabled and its object is active in the
	/// hierarchy, and ignoreOnDestroyEvent is off.
	/// </summary>
	private void OnDestroy()
	{
		if (base.enabled && base.gameObject.activeInHierarchy)
		{
			if (this.ignoreOnDestroyEvent)
			{
				return;
			}
			this.ShowTooltip(false);
		}
	}
}
