/*
 * Shows a heal-needed marker over another player's HUD proxy while that player's health is
 * critical but above zero, with the rounded distance from the local player. Update resolves its
 * references lazily, one per frame, and returns after each one, so the marker starts working only
 * after several frames. While the marker is active, it turns on the owner's off-screen locator
 * once that player has spawned into the map and swaps in its own colour. It restores the saved
 * colour when the player has not spawned.
 */
using System;
using UnityEngine;
using Logging;

public class TUUINeedHealIndicator : MonoBehaviour
{
	public UILabel distanceLabel;

	public Color offScreenIndicatorColor;

	[HideInInspector]
	public TUUIProxyHUDInstance proxyHUDInstance;

	public GameObject assets;

	private HealthComponent healthComponent;

	private GameObject LocalUser;

	private GameObject ProxyInstanceOwner;

	private bool Active = true;

	private bool OffScreenObjectVisible;

	private Color prevOffscreenIndicatorColor;

	private NetPlayerProxy netPlayerProxy;

	/// <summary>
	/// Reports whether the marker assets are shown; starts true until an Update reaches the
	/// critical-health check and finds health not critical.
	/// </summary>
	public bool ReturnState()
	{
		return Active;
	}

	private void Update()
	{
		if (!proxyHUDInstance)
		{
			return;
		}
		if (!healthComponent)
		{
			// The first resolution also points a child health/shield bar, if one exists, at the
			// same health component.
			healthComponent = proxyHUDInstance.GetHealthComponent();
			TUUIEnemyHealthShieldBar component = base.gameObject.GetComponentInChildren<TUUIEnemyHealthShieldBar>();
			if (component != null)
			{
				component.targetHealthComponent = healthComponent;
			}
			return;
		}
		if (healthComponent.m_Health == 0f)
		{
			assets.SetActive(false);
			Active = false;
			return;
		}
		if (healthComponent.IsCriticalHealth() && !Active)
		{
			assets.SetActive(true);
			Active = true;
		}
		if (!healthComponent.IsCriticalHealth() && Active)
		{
			assets.SetActive(false);
			Active = false;
		}
		if (ProxyInstanceOwner == null)
		{
			ProxyInstanceOwner = proxyHUDInstance.ReturnOwner();
			return;
		}
		if (LocalUser == null)
		{
			LocalUser = PlayerControlClient.localPlayer;
			return;
		}
		if (Active)
		{
			// The distance is rounded to whole metres, e.g. 12.6 becomes "13m".
			distanceLabel.text = Mathf.Round(Vector3.Distance(LocalUser.gameObject.transform.position, ProxyInstanceOwner.transform.position)).ToString("0") + "m";
			if (netPlayerProxy == null)
			{
				netPlayerProxy = ProxyInstanceOwner.GetComponent<NetPlayerProxy>();
				return;
			}
			if (!netPlayerProxy.HasPlayerSpawnedIntoMap())
			{
				if (OffScreenObjectVisible)
				{
					if (ProxyInstanceOwner == null)
					{
						ProxyInstanceOwner = proxyHUDInstance.ReturnOwner();
					}
					LocatorHUDComponent componentInChildren = ProxyInstanceOwner.GetComponentInChildren<LocatorHUDComponent>();
					if (componentInChildren != null)
					{
						TUUILocatorHUDInstance tUUILocatorHUDInstance = componentInChildren.ReturnLocatorInstance();
						if (tUUILocatorHUDInstance != null)
						{
							// The colour saved when the locator was shown is put back here, which
							// undoes the swap made in the other branch.
							componentInChildren.isVisible = false;
							componentInChildren.ReturnLocatorInstance().offScreenColourOveride = prevOffscreenIndicatorColor;
							OffScreenObjectVisible = false;
						}
					}
				}
			}
			else if (!OffScreenObjectVisible)
			{
				LocatorHUDComponent componentInChildren2 = ProxyInstanceOwner.GetComponentInChildren<LocatorHUDComponent>();
				if (componentInChildren2 != null)
				{
					if (componentInChildren2.ReturnLocatorInstance() != null)
					{
						componentInChildren2.isVisible = true;
						OffScreenObjectVisible = true;
						// The locator's existing override is saved before this marker's colour
						// replaces it.
						prevOffscreenIndicatorColor = componentInChildren2.ReturnLocatorInstance().offScreenColourOveride;
						componentInChildren2.ReturnLocatorInstance().offScreenColourOveride = offScreenIndicatorColor;
					}
				}
			}
		}
	}
}
