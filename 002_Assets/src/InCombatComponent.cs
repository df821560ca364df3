/*
 * Tracks whether an object is in combat and for how long. Each true assignment to InCombat
 * refreshes the last-combat timestamp, and the server clears the flag once expireTime seconds pass
 * without a refresh. The UpdateInCombat RPC sets the same property. For the local player, entering
 * combat plays one of three combat music events and leaving plays the out-of-combat events.
 */
using UnityEngine;
using Fabric;

public class InCombatComponent : uLink.MonoBehaviour
{
	public float expireTime = 16f;

	private bool m_InCombat;

	private float m_LastInCombatTime;

	private float m_LastTimeCombatStarted;

	public bool bBroadcastChange;

	public bool m_DebugAlwaysInCombat;

	private void Start()
	{
		this.m_InCombat = false;
		// Backdating by expireTime makes OutOfCombatTime already equal expireTime, so the first
		// server Update keeps the object out of combat.
		this.m_LastInCombatTime = Time.time - this.expireTime;
		this.m_DebugAlwaysInCombat = false;
	}

	private void Update()
	{
		if (uLink.Network.isServer && this.OutOfCombatTime >= this.expireTime)
		{
			this.InCombat = false;
		}
	}

	public bool InCombat
	{
		get
		{
			if (this.m_DebugAlwaysInCombat)
			{
				return true;
			}
			return this.m_InCombat;
		}
		set
		{
			if (this.m_InCombat != value)
			{
				this.m_InCombat = value;
				if (ReferenceExtensions.IsLocalPlayer(base.gameObject))
				{
					if (this.m_InCombat)
					{
						// The int overload excludes the maximum, so this picks 0, 1 or 2.
						switch (UnityEngine.Random.Range(0, 3))
						{
						case 0:
							AudioManager.PostEvent("Music/Combat/In_Combat_var1", ActionType.PlaySound, null);
							break;
						case 1:
							AudioManager.PostEvent("Music/Combat/In_Combat_var2", ActionType.PlaySound, null);
							break;
						case 2:
							AudioManager.PostEvent("Music/Combat/In_Combat_var3", ActionType.PlaySound, null);
							break;
						}
					}
					else
					{
						AudioManager.PostEvent("Music/Combat/Out_of_combat_var1", ActionType.PlaySound, null);
						AudioManager.PostEvent("Music/Combat/Out_of_combat_var2", ActionType.PlaySound, null);
						AudioManager.PostEvent("Music/Combat/Out_of_combat_var3", ActionType.PlaySound, null);
					}
				}
				if (this.m_InCombat)
				{
					this.m_LastTimeCombatStarted = Time.time;
				}
			}
			// This runs even when the value did not change, so repeated true assignments keep
			// combat alive. With expireTime 16, hits at 10s and 20s keep it on until 36s.
			if (this.m_InCombat)
			{
				this.m_LastInCombatTime = Time.time;
			}
		}
	}

	public float OutOfCombatTime
	{
		get
		{
			if (this.m_DebugAlwaysInCombat)
			{
				return 0f;
			}
			return Time.time - this.m_LastInCombatTime;
		}
	}

	public float InCombatTime
	{
		get
		{
			if (this.m_DebugAlwaysInCombat)
			{
				return Time.time;
			}
			// Measured from the false-to-true transition, not from the latest refresh.
			if (this.m_InCombat)
			{
				return Time.time - this.m_LastTimeCombatStarted;
			}
			return 0f;
		}
	}

	public float GetLastInCombatTime()
	{
		if (this.m_DebugAlwaysInCombat)
		{
			return Time.time;
		}
		return this.m_LastInCombatTime;
	}

	[RPC]
	private void UpdateInCombat(bool inCombat)
	{
		this.InCombat = inCombat;
	}
}
