/*
 * Drives an effect's Animator. On each enable it replays the state recorded on the first enable.
 * When a kill state is named, it polls layer 0 every frame until that state finishes or
 * transitions out, then kills the owning timeline and raises OnEffectKilled. Public methods let
 * animation events or callers pause the animator, resume it with the DoDespawn trigger, stop
 * particle emission or hide non-particle renderers.
 */
using UnityEngine;
using System;
using System.Collections;

public class VFX_AnimatorControl : MonoBehaviour
{
    public bool m_fireEvents = true;

    public string m_KillAfterStateComplete = string.Empty;

    public event Action OnEffectKilled;

    Animator m_Animator;
    
    int m_KillAfterStateHash;

    int? startState = null;

    private void OnEnable()
    {
        m_Animator = GetComponent<Animator>();
        m_Animator.logWarnings = false;
        m_Animator.fireEvents = m_fireEvents;

        if(StringExtensions.IsNullOrWhiteSpace(m_KillAfterStateComplete) == false)
        {
            // The layer name and state name are joined into one path before hashing, because that
            // hash is what gets compared against the current state's nameHash.
            m_KillAfterStateHash = Animator.StringToHash(m_Animator.GetLayerName(0) + "." + m_KillAfterStateComplete);
            StartCoroutine(CheckForKillState());
        }
        
        // The first enable records the initial state, and later enables restart it from time 0, so
        // a reused effect plays from the start.
        if(startState != null)
            m_Animator.Play((int)startState, 0, 0f);
        else
            startState = m_Animator.GetCurrentAnimatorStateInfo(0).nameHash;

        m_Animator.speed = 1.0f;
    }

    private void OnDisable()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Play VFX from spawn library.  Really only here for backwards compatibility with prefabs that already use VFX_AnimatorControl and are received via RPC
    /// </summary>
    public void PlayVFX(GameObject a)
    {
        VisualEffect.Play(a,gameObject);
    }

    public void DisableParticleEmission()
    {
        ParticleSystem[] pList = GetComponentsInChildren<ParticleSystem>(true);
        foreach(ParticleSystem p in pList)
        {
            p.enableEmission = false;
            p.SendMessage("OnStop", SendMessageOptions.DontRequireReceiver);
        }
    }

    public void DisableMeshRenderers()
    {
        Renderer[] rList = GetComponentsInChildren<Renderer>();
        foreach(Renderer r in rList)
        {
            if(r is ParticleSystemRenderer == true)
                continue;
            else
                r.enabled = false;
        }
    }

    public void OnWait()
    {
        m_Animator.speed = 0.0f;
    }

    IEnumerator CheckForKillState()
    {
        while(true)
        {
            AnimatorStateInfo info = m_Animator.GetCurrentAnimatorStateInfo(0);

            if(info.nameHash == m_KillAfterStateHash)
            {
                // A kill state counts as done once it starts transitioning away or reaches its
                // end.
                if(m_Animator.IsInTransition(0) || AnimatorStateIsFinished(info))
                {
                    OnKill();
                }
            }

            yield return null;
        }
    }

    public void DoDespawn()
    {
        m_Animator.speed = 1.0f;
        m_Animator.SetTrigger("DoDespawn");
    }

    void OnKill()
    {
        // A TimelineChild's parent timeline is preferred over the nearest Timeline ancestor.
        TimelineChild tChild = gameObject.GetComponentInParents<TimelineChild>(true);
        if(tChild)
        {
            tChild.parent.Kill();
        }
        else
        {
            Timeline tParent = gameObject.GetComponentInParents<Timeline>(true);
            if(tParent)
            {
                tParent.Kill();
            }
        }

        if(OnEffectKilled != null)
            OnEffectKilled();

        StopAllCoroutines();
    }

    private bool AnimatorStateIsFinished(AnimatorStateInfo a)
    {
        // With a negative speed the state plays backwards, so its end lies near normalized time 0
        // rather than 1.
        if(m_Animator.speed >= 0.0f) return a.normalizedTime >= 0.99f;
         else return a.normalizedTime <= 0.01f;
    }
}
