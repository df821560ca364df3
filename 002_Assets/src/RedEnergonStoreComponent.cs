/*
 * Reports the red energon balance from the owning user's character data. Start finds
 * NetworkUserClient in the parents and takes Character from its NetworkUserClientState.
 * GetCurrentEnergon and CanSpend read that data, so they depend on Start having found it. The
 * AdjustEnergon RPC forwards the new total to an objective id.
 */
using talneria;
using UnityEngine;
using uLink;

public class RedEnergonStoreComponent : uLink.MonoBehaviour, IEnergonStoreComponent
{
    private CharacterData m_CharacterData;

    public EnergonValue GetEnergonType()
    {
        return EnergonValue.Red;
    }

    void Start()
    {
        NetworkUserClient component = gameObject.GetComponentInParents<NetworkUserClient>(true);
        if (!component)
        {
            Logging.Logger.ErrorConcat(GameLog.GAME_COMPONENTS, "Failed to get NetworkUserClient from: ", gameObject);
        }
        else
        {
            NetworkUserClientState component2 = component.GetComponent<NetworkUserClientState>();
            if (component2 != null)
            {
                m_CharacterData = component2.Character;
            }
        }
    }

    public bool IsEnergonStoreFull()
    {
        return false; //in current implementation no limits
    }

    public int GetCurrentEnergon()
    {
        return m_CharacterData.RedEnergonStore;
    }

    public bool CanSpend(int amount)
    {
        // Spending exactly the stored amount is allowed: with 50 stored, CanSpend(50) is true and
        // CanSpend(51) is false.
        return (amount <= m_CharacterData.RedEnergonStore);
    }

    [RPC]
    private void AdjustEnergon(int total)
    {
        Objectives.SetObjective(816185503, total);
    }
}
