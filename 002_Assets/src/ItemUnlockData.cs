/*
 * Serialized unlock rules for an item: an unlock duration and a list of requirement sets, where
 * each set lists requirement uids with target values.
 */
using System;

[Serializable]
public class ItemUnlockData
{
    public float m_unlockDuration;
    public RequirementSet[] m_requirementSets;

    public bool AlwaysUnlocked()
    {
        // An empty list of sets means there is nothing to meet, so the item counts as unlocked.
        return m_requirementSets.Length == 0;
    }

    /// <summary>
    /// True as soon as any requirement in any set names this uid. Target values are not compared.
    /// </summary>
    public bool ObservesRequirement(int requirementUid)
    {
        foreach (RequirementSet set in m_requirementSets)
        {
            if (set.ObservesRequirement(requirementUid))
            {
                return true;
            }
        }
        return false;
    }

    [Serializable]
    public class RequirementSet
    {
        public Requirement[] m_requirements;

        public bool ObservesRequirement(int requrementUid)
        {
            foreach (Requirement requirement in m_requirements)
            {
                if (requrementUid == requirement.m_requirementUid)
                {
                    return true;
                }
            }
            return false;
        }

        [Serializable]
        public class Requirement
        {
            [CatalogueRequiredThing]
            public int m_requirementUid;
            public int m_targetValue;
        }
    }
}
