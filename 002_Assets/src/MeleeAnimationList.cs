/*
 * Asset holding the melee charge and attack animations, with frame values stored beside the medium
 * and heavy attacks.
 */
using System;
using UnityEngine;

[Serializable]
public class MeleeAnimationList : ScriptableObject
{
    public AnimationData m_Charge;
    public AnimationData m_ChargeFull;

    public AnimationData m_LightAttack;

    public AnimationData m_MediumAttack;
    public float m_MediumAttackFrame;

    public AnimationData m_HeavyAttack;
    public float m_HeavyAttackFrame;
}
