/*
 * Builds one charge bar for each weapon of the local player's bot, picking the ammo, charge or
 * overheat prefab from the weapon's fire type. It waits for the owner network user and then
 * listens for bot spawn events. Each spawn destroys the old bars and builds new ones, giving each
 * bar its index as its weapon slot and sharing one combat component. OnDestroy removes both hooks.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIWeaponChargeBarManager : MonoBehaviour
{
	public GameObject m_AmmoBarPrefab;
	public GameObject m_ChargeBarPrefab;
	public GameObject m_OverheatBarPrefab;
	public TUUIPlayerCombat m_PlayerCombatComponent;
	
	// Private variables for gameplay.
	private GameObject m_LocalPlayer;
	
	private List<GameObject> m_InstantiatedChargeBars = new List<GameObject>();
	
	private void Start()
	{
		if( RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser)
		{
			OnUserInstantiated(RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser);
		}
		else
		{
			NetworkUserSingleton.OnNetworkUserReady += OnUserInstantiated; // delay until the user is available.
		}
	}
	
	private void OnUserInstantiated(NetworkUserClient ownerNetworkUser) // need to wait for the user first.
	{
		EventDispatcher.instance.AddEventListener<BotSpawnedEventData>(this, OnBotSpawned);
		
		NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated; // no point in this remaining hooked.
		
		
		m_LocalPlayer = PlayerControlClient.localPlayer;
		// Without a local player no bars are built yet; the spawn listener added above builds them
		// later.
		if (m_LocalPlayer == null)
		{
			return;
		}
		
		OnBotSpawned();
	}
	
	private void OnDestroy()
	{
		NetworkUserSingleton.OnNetworkUserReady -= OnUserInstantiated;
		EventDispatcher.instance.RemoveEventListener<BotSpawnedEventData>(OnBotSpawned);
	}
	
	private void OnBotSpawned(BotSpawnedEventData data)
	{
		m_LocalPlayer = PlayerControlClient.localPlayer;
		if(m_LocalPlayer == null)
		{
			return;
		}
		
		OnBotSpawned();
	}
	
	private void OnBotSpawned()
	{
		foreach(GameObject chargeBar in m_InstantiatedChargeBars)
		{
			// DestroyImmediate removes the old bars at once, before new children are added under
			// the same object.
			DestroyImmediate(chargeBar);
		}
		
		m_InstantiatedChargeBars.Clear();
		
		
		PlayerInterface playerInterface = m_LocalPlayer.GetComponent<PlayerInterface>();
		BotData botData = playerInterface.GetBotData();
		foreach(WeaponData weaponData in botData.m_WeaponData)
		{
			GameObject child = NGUITools.AddChild(gameObject, GetPrefabFromWeaponData(weaponData));
			m_InstantiatedChargeBars.Add(child);
			TUUIWeaponChargeBarBase chargeBarComponent = child.GetComponent<TUUIWeaponChargeBarBase>();
			chargeBarComponent.m_PlayerCombatComponent = m_PlayerCombatComponent;
			// Slot numbers follow the order of the bot's weapon list: the first weapon gets 0, the
			// second gets 1.
			chargeBarComponent.m_WeaponSlot = m_InstantiatedChargeBars.Count - 1;
		}
	}
	
	private GameObject GetPrefabFromWeaponData(WeaponData weaponData)
	{
		if(weaponData.m_FireType == WeaponData.FireType.Ammo)
		{
			return m_AmmoBarPrefab;
		}
		else if(weaponData.m_FireType == WeaponData.FireType.Charge)
		{
			return m_ChargeBarPrefab;
		}
		else if(weaponData.m_FireType == WeaponData.FireType.Overheat)
		{
			return m_OverheatBarPrefab;
		}
		
		return null;
	}
}
