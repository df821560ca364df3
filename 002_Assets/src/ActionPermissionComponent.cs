using System;
using UnityEngine;

/// <summary>
/// Client view of the character's action permission list; Start must run before any check, or the
/// permissions object is null.
/// </summary>
public class ActionPermissionComponent : uLink.MonoBehaviour
{
	/// <summary>Why the local player may not interact with another player (a flag each).</summary>
	[Flags]
	public enum ActionPermission
	{
		BLOCKED_BY_MATCHMAKING = 1
	}
	/// <summary>The same action, as another player's proxy reports it.</summary>
	[Flags]
	public enum ProxyActionPermission
	{
	}
	private ActionPermissions actionPermissions;
	private void Start()
	{
		CharacterData character = base.GetComponent<NetworkUserClientState>().Character;
		this.actionPermissions = new ActionPermissions(character.actionPermissionList);
	}
	public bool CheckActionAllowed<T>() where T : struct, IConvertible
	{
		return this.actionPermissions.CheckActionAllowed<T>();
	}
	public bool CheckActionAllowedSpecific<T>(T flag) where T : struct, IConvertible
	{
		return this.actionPermissions.CheckActionAllowedSpecific<T>(flag);
	}
	public T GetFirstBlockingFlag<T>() where T : struct, IConvertible
	{
		return this.actionPermissions.GetFirstBlockingFlag<T>();
	}
	public string ToString<T>() where T : struct, IConvertible
	{
		return this.actionPermissions.ToString<T>();
	}
}
