/*
 * Player-specific proxy that refreshes minimap data each frame and marks a revive as awaiting
 * confirmation until ConfirmReviveRPC clears the flag.
 */
using UnityEngine;

public class PlayerControlProxy : CharacterControlProxy
{
	public PlayerControlProxy()
	{
	}

	protected override void Update()
	{
		base.Update();
		UpdateMiniMapData();
	}

	[RPC]
	public void ReviveRPC(Vector3 position, Quaternion rotation)
	{
		m_AwaitingReviveConfirmation = true;
		Revive(position, rotation);
	}

	[RPC]
	private void ConfirmReviveRPC()
	{
		m_AwaitingReviveConfirmation = false;
	}
}
