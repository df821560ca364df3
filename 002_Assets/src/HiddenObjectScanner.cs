/*
 * Handles the scan input on the owning client and shows the scan effect when told to. When the
 * owner presses the scan action outside the inner base, with equipment enabled and the player
 * alive, it asks the server through the ActivateScanner RPC, unless the scanner is already marked
 * active. The ObjectScannerEffect RPC then spawns the effect sized by GetScanRange and
 * GetDuration. Those methods return 0 here, and subclasses can override them.
 */
using UnityEngine;
using Fabric;

public class HiddenObjectScanner : uLink.MonoBehaviour
{
	public bool IsInitialised { get; private set; }

	public virtual void Start()
	{
		// The player control may not exist yet at Start, so Update repeats that lookup while it is
		// missing.
		this.player = base.gameObject;
		this.healthComponent = this.player.GetComponent<HealthComponent>();
		this.playerControl = IGameUI.GetPlayerControlComponent();
		this.IsInitialised = true;
	}

	private void Update()
	{
		if (!this.playerControl)
		{
			this.playerControl = IGameUI.GetPlayerControlComponent();
		}
		if (base.networkView.isOwner && InputManager.IsActionPressed(InputToAction.ActionIndex.ScanForEnergon, InputToAction.InputContext.InGame) && !this.playerControl.IsInInnerBase() && !this.playerControl.GetEquipmentDisabled())
		{
			// While scanner input is blocked, the press clears the flag instead of scanning.
			if (!this.playerControl.m_BlockScannerInput)
			{
				if (this.healthComponent.IsAlive)
				{
					if (this.isActive)
					{
						IGameUI.SecondaryNotification("Scanner is already active", true, 3, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
					}
					else
					{
						base.networkView.RPC("ActivateScanner", uLink.NetworkPlayer.server, new object[0]);
					}
				}
			}
			else
			{
				this.playerControl.m_BlockScannerInput = false;
			}
		}
		else if (base.networkView.isOwner && InputManager.IsActionPressed(InputToAction.ActionIndex.ScanForEnergon, InputToAction.InputContext.InGame) && !this.playerControl.GetEquipmentDisabled())
		{
			TextID notificationText = TextLookup.Lookup("UIGameCannotUseScanning", true);
			IGameUI.SecondaryNotification(notificationText, true, 2, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
		}
	}

	[RPC]
	public void ObjectScannerEffect()
	{
		GameObject gameObject = UnityEngine.Object.Instantiate(this.scannerEffect, base.transform.position, base.transform.rotation) as GameObject;
		gameObject.GetComponent<ScannerEffect>().Scan(this.GetScanRange(), this.GetDuration());
		if (this.scanAudio != string.Empty)
		{
			AudioManager.PostEvent(this.scanAudio, base.gameObject, null);
		}
	}

	public virtual void SetScannerActive(bool active)
	{
		// Only records the state; Update reads it to refuse a second activation locally.
		this.isActive = active;
	}

	public virtual float GetDuration()
	{
		return 0f;
	}

	public virtual float GetScanRange()
	{
		return 0f;
	}

	public virtual float GetRevealRange()
	{
		return 0f;
	}

	public string tagToSeek;

	public GameObject scannerEffect;

	public string scanAudio;

	public string revealAudio;

	private bool isActive;

	protected GameObject player;

	private HealthComponent healthComponent;

	private PlayerControlClient playerControl;
}
