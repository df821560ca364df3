using UnityEngine;

/// <summary>
/// Item database component.
/// </summary>
public class ItemDatabaseComponent : MonoBehaviour 
{
	public GameItemDatabase itemDatabase;
	
	void Awake()
	{
		// itemDatabase must be assigned in the inspector; it is initialised in Awake, before any
		// Start call in the scene.
		itemDatabase.Initialise();
	}
}
