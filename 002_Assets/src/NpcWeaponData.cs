/*
 * Serializable NPC weapon settings: the rig prefab, its attachment joint and the audio names.
 */
using System;
using UnityEngine;

[Serializable]
public class NpcWeaponData
{
    public GameObject RigPrefab;
    public WeaponAttachmentInfo.AttachJoint AttachJoint;
    [BundleName("Weapons/", true)]
    public string[] NamesForAudio;
}
