/*
 * Takes over emission for a ParticleSystem simulated in world space. OnEnable turns its emission
 * off. Each LateUpdate, while the system isn't stopped, enables emission, advances it by deltaTime
 * without restarting or touching children, and disables it again. OnStop, sent by VisualEffect,
 * ends the override and calls Play(false).
 */
using UnityEngine;

public class WorldSpaceParticleEmitter : MonoBehaviour
{

    ParticleSystem m_ParticleSystem;
    bool m_OverrideEmittance = false;

    void OnEnable()
    {
        m_OverrideEmittance = false;
        m_ParticleSystem = GetComponent<ParticleSystem>();
        if (m_ParticleSystem && m_ParticleSystem.simulationSpace == ParticleSystemSimulationSpace.World)
        {
            m_ParticleSystem.enableEmission = false;
            m_OverrideEmittance = true;
        }
    }

    void LateUpdate()
    {
        if (!m_OverrideEmittance)
        {
            return;
        }

        if (m_ParticleSystem.isStopped)
        {
            return;
        }

        m_ParticleSystem.enableEmission = true;
        m_ParticleSystem.Simulate(Time.deltaTime, false, false);
        m_ParticleSystem.enableEmission = false;
    }

    void OnStop()
    {
        //If I was stopped by an external system, we have cleanup duty
        m_OverrideEmittance = false;
        if (m_ParticleSystem)
        {
            m_ParticleSystem.Play(false);
        }
    }
}
