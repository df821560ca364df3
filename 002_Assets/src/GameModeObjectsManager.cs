using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Keeps mode-specific child objects inactive until the mode's ruleset is known, and relays player
/// and shield calls to every registered spawn barrier.
/// </summary>
public class GameModeObjectsManager : MonoBehaviour 
{	
	public static GameModeObjectsManager m_Instance = null;

	GameModeManager m_modeManager;

	List <SpawnAreaExitTrigger> m_SpawnAreaExitTriggers = new List<SpawnAreaExitTrigger>();
	
	void Awake()
	{
		if(m_Instance != null)
		{
			Debug.LogError("There are more than 1 GameModeObjectsManager components in the scene! This is incorrect.");
		}

		// A second instance replaces the first after the error is logged, so the static helpers
		// act on the last one to wake.
		m_Instance = this;

		// Read once in Awake; Initialise dereferences this without a null check, so a
		// GameModeManager must already be present.
		m_modeManager = GameModeManager.Get();

		//deactivate all children with the GameModeSpecificObjects script until the current game mode is known
		foreach( GameModeSpecificObjects specificObj in GetComponentsInChildren<GameModeSpecificObjects>())
		{
			// Deactivated at every depth, and matching ones at every depth are reactivated in Initialise.
			specificObj.gameObject.SetActive( false );
		}
				
		StartCoroutine( Initialise()  );
	}

	/////-i- Static helper functions to be called by children of this object - better than getting references to this game object 
	/*============================================================================*/
	#region STATIC HELPER FUNCTIONS
	/// <summary>
	/// Helper function so children don't need to get a reference to this game object
	/// </summary>
	/// <param name="trigger">Item. ( spawn barrier trigger )</param>
	public static void RegisterSpawnBarrier( SpawnAreaExitTrigger trigger )
	{
		if(m_Instance == null)
		{
			Debug.LogError("RegisterSpawnBarrier - GameModeObjectsManager is null!");
			return;
		}
		// Duplicates are not checked, so a barrier registered twice receives each call twice.
		m_Instance.m_SpawnAreaExitTriggers.Add( trigger );
	}
	
	public static void AddPlayerToSpawnArea( GameObject player )
	{
		if(m_Instance == null)
		{
			Debug.LogError("AddPlayerToSpawnArea - GameModeObjectsManager is null!");
			return;
		}
		m_Instance._AddPlayerToSpawnArea( player );
	}
	
	public void _AddPlayerToSpawnArea( GameObject player )
	{
		for (int i = 0; i < m_SpawnAreaExitTriggers.Count; i++ )
		{
			m_SpawnAreaExitTriggers[i].AddPlayer(player);			
		}
	}
	
	public static void RemovePlayerFromSpawnArea( GameObject player )
	{
		if(m_Instance == null)
		{
			Debug.LogError("RemovePlayerFromSpawnArea - GameModeObjectsManager is null!");
			return;
		}
		m_Instance._RemovePlayerFromSpawnArea( player );
	}

	public void _RemovePlayerFromSpawnArea( GameObject player )
	{
		for (int i = 0; i < m_SpawnAreaExitTriggers.Count; i++ )
		{
			m_SpawnAreaExitTriggers[i].RemovePlayer(player);
		}
	}
	
	public static void SetShieldColliderState( GameObject gameObj, bool state )
	{
		if(m_Instance == null)
		{
			Debug.LogError("SetShieldColliderState - GameModeObjectsManager is null!");
			return;
		}
		m_Instance._SetShieldColliderState( gameObj, state );
	}
	
	public void _SetShieldColliderState( GameObject gameObj, bool state )
	{
		for (int i = 0; i < m_SpawnAreaExitTriggers.Count; i++ )
		{
			SpawnAreaExitTrigger spawnExitTrigger = m_SpawnAreaExitTriggers[i];
			spawnExitTrigger.SetShieldColliderState(gameObj, state);
		}
	}

	#endregion////////////////////////////////////////////////////////////////////
	/////-x- Static helper functions to be called by children of this object

	IEnumerator Initialise()
	{		
		IGameModeRuleset type = m_modeManager.GameModeRuleset;
		// Polls once per frame until Setup has assigned a mode with a ruleset.
		while (type == null)
		{
			yield return null;
			type = m_modeManager.GameModeRuleset;
		}

		//get all children with the GameModeSpecificScript attached to them and see if the current game mode uses them, if they do actvate them
		foreach( GameModeSpecificObjects objForGameMode in GetComponentsInChildren<GameModeSpecificObjects>( true ) )
		{
			//this object has the game mode specific script, so check against the current game mode
			if( objForGameMode != null && objForGameMode.Contains(type) )
				objForGameMode.gameObject.SetActive( true );
		}
	}
}
