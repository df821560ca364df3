/*
 * Acts as the Blue energon store, reading the character's bot store and bot capacity. Start
 * replaces the inspector-set character data with the parent client user's character when one can
 * be found. The static lookup picks the store of a given type among all IEnergonStore components
 * on an object.
 */
using uLink;
using UnityEngine;

public class EnergonStoreComponent : uLink.MonoBehaviour, IEnergonStore
{
	public CharacterData m_CharacterData;

	public EnergonType GetEnergonType()
	{
		return EnergonType.Blue;
	}

	private void Start()
	{
		NetworkUserClient componentInParents = base.gameObject.GetComponentInParents<NetworkUserClient>(true);
		if (!componentInParents)
		{
			Logging.Logger.ErrorConcat(GameLog.GAME_COMPONENTS, new object[]
			{
				"Failed to get NetworkUserClient from: ",
				base.gameObject
			});
			return;
		}
		NetworkUserClientState component = componentInParents.GetComponent<NetworkUserClientState>();
		if (component != null)
		{
			this.m_CharacterData = component.Character;
		}
	}

	public bool IsEnergonStoreFull()
	{
		return this.m_CharacterData.EnergonBotStore >= this.m_CharacterData.EnergonBotCapacity;
	}

	public int GetCurrentEnergon()
	{
		return this.m_CharacterData.EnergonBotStore;
	}

	public bool CanSpend(int cost)
	{
		// A cost equal to the stored amount is affordable: 50 stored and a cost of 50 gives true.
		return cost <= this.m_CharacterData.EnergonBotStore;
	}

	public static IEnergonStore GetEnergonStoreInterface(GameObject gameObject1, EnergonType type)
	{
		IEnergonStore energonStore = null;
		// The first component reporting the requested type wins. When none does, the method logs
		// an error and returns null.
		foreach (Component component in gameObject1.GetComponents(typeof(IEnergonStore)))
		{
			IEnergonStore energonStore2 = component as IEnergonStore;
			if (energonStore2 != null && energonStore2.GetEnergonType() == type)
			{
				energonStore = energonStore2;
				break;
			}
		}
		if (energonStore == null)
		{
			Logging.Logger.Error(GameLog.GAME_COMPONENTS, "EnergonStoreComponent: Attempted to get store of type " + type.ToString() + " but failed.", gameObject1);
		}
		return energonStore;
	}
}
