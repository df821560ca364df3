/*
 * Keeps a list of which target carries which marker icon, and relays each marking to the owner of
 * every group member's view. The SentGroupingLeaderTargetMark RPC feeds AddTargetedPlayerToList.
 * That method updates the list, clearing an icon from its previous target when the icon moves to a
 * new one, and then sends SetGroupTargetMarking to each group view.
 */
using System.Collections.Generic;
using UnityEngine;

public class GroupingTargetMarker : uLink.MonoBehaviour
{
	public List<targetedPlayerStruct> AllTargetedPlayers = new List<targetedPlayerStruct>();

	private targetedPlayerStruct AddNewTargetedPlayer = new targetedPlayerStruct();

	private void Start()
	{
	}

	private void Update()
	{
	}

	private void AddTargetedPlayerToList(uLink.NetworkViewID targetViewId, string iconName, uLink.NetworkViewID[] groupViewIds)
	{
		bool flag = true;
		// Each entry is checked against both target and icon. An entry for the same target keeps
		// or renames its icon. Another target holding this icon has the icon cleared, and the
		// group is told to unmark it.
		for (int i = 0; i < AllTargetedPlayers.Count; i++)
		{
			if (targetViewId == AllTargetedPlayers[i].viewId && iconName == AllTargetedPlayers[i].iconName)
			{
				flag = false;
			}
			else if (targetViewId == AllTargetedPlayers[i].viewId && iconName != AllTargetedPlayers[i].iconName)
			{
				AllTargetedPlayers[i].iconName = iconName;
				flag = false;
			}
			else if (targetViewId != AllTargetedPlayers[i].viewId && iconName == AllTargetedPlayers[i].iconName)
			{
				for (int j = 0; j < groupViewIds.Length; j++)
				{
					uLink.NetworkView networkView = uLink.NetworkView.Find(groupViewIds[j]);
					networkView.RPC("SetGroupTargetMarking", uLink.RPCMode.Owner, new object[]
					{
						string.Empty,
						AllTargetedPlayers[i].viewId
					});
				}
				AllTargetedPlayers[i].iconName = string.Empty;
			}
		}
		// Reached only when no existing entry had the target.
		if (flag)
		{
			// A fresh object is created each time because the list stores references, and reusing
			// the previous object would make list entries share state.
			AddNewTargetedPlayer = new targetedPlayerStruct();
			AddNewTargetedPlayer.iconName = iconName;
			AddNewTargetedPlayer.viewId = targetViewId;
			AllTargetedPlayers.Add(AddNewTargetedPlayer);
		}
		// Group members are told about the marking even when an existing entry already matched.
		for (int k = 0; k < groupViewIds.Length; k++)
		{
			uLink.NetworkView networkView2 = uLink.NetworkView.Find(groupViewIds[k]);
			networkView2.RPC("SetGroupTargetMarking", uLink.RPCMode.Owner, new object[]
			{
				iconName,
				targetViewId
			});
		}
	}

	[RPC]
	private void SentGroupingLeaderTargetMark(string iconName, uLink.NetworkViewID[] groupViewIds, uLink.NetworkViewID targetViewId)
	{
		this.AddTargetedPlayerToList(targetViewId, iconName, groupViewIds);
	}

	public class targetedPlayerStruct
	{
		public uLink.NetworkViewID viewId;

		public string iconName;
	}
}
