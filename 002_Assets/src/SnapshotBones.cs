/*
 * Answers whether a bone name is in a fixed list of twenty animation bones. The list is copied
 * into m_BoneHashSet on the first CanSnapshotBone call, guarded by m_Initialised, and later calls
 * only look the name up in the set.
 */
using System;
using System.Collections.Generic;

[Serializable]
public static class SnapshotBones
{
    static bool m_Initialised = false;

    // All bone names used in animation.
    public static string[] m_SnapshotBoneList =
    {
        "T_SH_ROOTJ",
        "T_SH_lHipJ",
        "T_SH_lKneeJ",
        "T_SH_lAnkleJ",
        "T_SH_rHipJ",
        "T_SH_rKneeJ",
        "T_SH_rAnkleJ",
        "T_SH_spineBaseJ",
        "T_SH_spine01J",
        "T_SH_spine02J",
        "T_SH_SpineTargetJ",
        "T_SH_spineTopJ",
        "T_SH_lClavicleJ",
        "T_SH_lShoulderJ",
        "T_SH_lElbowJ",
        "T_SH_lWristJ",
        "T_SH_rClavicleJ",
        "T_SH_rShoulderJ",
        "T_SH_rElbowJ",
        "T_SH_rWristJ"
    };

    public static HashSet<string> m_BoneHashSet = new HashSet<string>();

    public static bool CanSnapshotBone(string boneName)
    {
        if (!m_Initialised)
        {
            for (int i = 0; i < m_SnapshotBoneList.Length; i++)
            {
                m_BoneHashSet.Add(m_SnapshotBoneList[i]);
            }

            m_Initialised = true;
        }

        // The match is exact and case-sensitive, so "T_SH_lKneeJ" returns true and "t_sh_lkneej"
        // returns false.
        return m_BoneHashSet.Contains(boneName);
    }
}
