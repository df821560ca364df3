/*
 * Shows the prompt for the local player's context triggers. Triggers register through the static
 * instance. Each frame Update finds the player once per network user and hides the prompt while
 * the player is airborne or dead. Otherwise it runs the first enabled trigger that allows
 * interaction.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ContextSystem : MonoBehaviour
{
	public static ContextSystem s_contextSystem;

	private List<ContextTrigger> triggers = new List<ContextTrigger>();

	private LocalizedString displayText;

	private GameObject player;

	private NetworkUserClient networkUser;

	private CharacterController characterController;

	private HealthComponent healthComponent;

	private void Awake()
	{
		s_contextSystem = this;
		NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated;
	}

	private void OnUserInstantiated(NetworkUserClient user)
	{
		networkUser = user;
		// A new network user invalidates the cached player and its components, so Update searches
		// for them again.
		player = null;
		characterController = null;
		healthComponent = null;
	}

	private void Update()
	{
		if (networkUser == null)
		{
			return;
		}
		if (player == null)
		{
			player = networkUser.gameObject.FindChildGameObjectByTag("Player", true);
			if (player == null)
			{
				return;
			}
			characterController = player.GetComponent<CharacterController>();
			healthComponent = player.GetComponent<HealthComponent>();
		}
		if (!characterController.isGrounded || !healthComponent.IsAlive)
		{
			HideText();
		}
		else if (triggers.Count > 0)
		{
			// Destroyed Unity objects compare equal to null, so dead triggers are pruned here
			// before use.
			triggers.RemoveAll((ContextTrigger a) => a == null);
			if (triggers.Count == 0)
			{
				HideText();
				return;
			}
			bool flag = false;
			for (int i = 0; i < triggers.Count; i++)
			{
				if (triggers[i].enabled && triggers[i].CanInteract(player, out displayText))
				{
					displayText = triggers[i].Run();
					flag = true;
					break;
				}
			}
			if (!flag)
			{
				// No trigger ran. Stop at the first trigger that refuses yet still supplies text,
				// and show that text; without such a break, displayText keeps the last trigger's
				// output.
				for (int i = 0; i < triggers.Count; i++)
				{
					if (!triggers[i].CanInteract(player, out displayText) && displayText != null)
					{
						break;
					}
				}
			}
		    if (displayText != null)
		    {
		        IGameUI.SecondaryNotification(displayText, true, 0, Faction.UNKNOWN, null, TUUINotification.PriorityLevel.Low);
		    }
		    else
		    {
		        HideText();
		    }
		}
	}

	public void AddTrigger(ContextTrigger cT)
	{
		if (!triggers.Contains(cT))
		{
			triggers.Add(cT);
			// The order set by ContextTrigger's comparison decides which trigger Update tries
			// first.
			triggers.Sort();
		}
	}

	public void RemoveTrigger(ContextTrigger cT)
	{
		if (triggers.Contains(cT))
		{
			triggers.Remove(cT);
			if (triggers.Count == 0)
			{
				HideText();
			}
		}
	}

	public void RemoveAllTriggers()
	{
		HideText();
		triggers.Clear();
	}

	private void HideText()
	{
		IGameUI.HideSecondaryNotification();
	}
}
