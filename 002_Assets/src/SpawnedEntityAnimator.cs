/*
 * Plays a spawned entity's spawn, idle and exit animations and, once an exit animation finishes
 * and no child effects remain, asks the server through the DestroyNow RPC to remove it. Start
 * finds the AnimationController, registers one handler per state name and plays Spawn. Every
 * Update reads the state on layer 0 and calls its handler, so handlers poll for completion each
 * frame. The RequestDespawn RPC picks the Despawn or Explosion animation, and their handlers set
 * m_WaitingToDestroy. That flag makes Update hold off destruction until VFX, timelines and live
 * particle systems are gone.
 */
using uLink;
using UnityEngine;
using System.Collections.Generic;

public class SpawnedEntityAnimator : uLink.MonoBehaviour
{
    AnimationController m_AnimationController;
    bool m_WaitingToDestroy;
    ModuleController m_ModuleController;

    void Start()
    {
        m_AnimationController = GetComponentInChildren<AnimationController>();
        // Without a controller no handlers are registered; Update's null check skips state
        // polling, and RequestDespawn goes straight to waiting for destruction.
        if (m_AnimationController == null)
        {
            Logging.Logger.Error(GameLog.GAME_COMPONENTS, "SpawnedEntityAnimatorClient Start failed to get AnimationController");
            return;
        }

        // May stay null; each use below is guarded by Unity's object bool check.
        m_ModuleController = ReferenceExtensions.GetComponentInParentsOrChildren<ModuleController>(gameObject);

        m_AnimationController.Init(gameObject, false);
        // Dictionary.Add throws on a repeated key, so registration must happen only once, as it
        // does here in Start.
        RegisterAnimationHandlers();

        m_AnimationController.PlayAnim("Spawn");
    }

    delegate void HandleAnim();

    /// <summary>
    /// A layer-0 state name missing from this map logs an error on every frame it plays.
    /// </summary>
    Dictionary<string, HandleAnim> m_AnimationHandlers = new Dictionary<string, HandleAnim>();
    void RegisterAnimationHandlers()
    {
        m_AnimationHandlers.Add("Spawn", new HandleAnim(HandleSpawn));
        m_AnimationHandlers.Add("Idle", new HandleAnim(HandleIdle));
        m_AnimationHandlers.Add("Despawn", new HandleAnim(HandleDespawn));
        m_AnimationHandlers.Add("Explosion", new HandleAnim(HandleExplosion));
    }

    void Update()
    {
        // Every early return below also skips this frame's animation handler.
        if (m_WaitingToDestroy)
        {
            // check to see if there are any particle systems still going first...
            if (m_ModuleController && m_ModuleController.HasVFXRemaining())
            {
                return;
            }

            // Any VisualEffect found under the object blocks destruction whether or not it is
            // playing; the Timeline check below works the same way.
            VisualEffect[] vfx = GetComponentsInChildren<VisualEffect>();
            if (vfx != null && vfx.Length > 0)
            {
                return;
            }

            // check for timelines too
            Timeline[] m_Timelines = GetComponentsInChildren<Timeline>();
            if (m_Timelines != null && m_Timelines.Length > 0)
            {
                return;
            }

            // Check for particles too
            ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
            if (particleSystems != null && particleSystems.Length > 0)
            {
                // Particle systems block only while IsAlive reports true; finished ones are
                // ignored.
                for(int i = 0; i < particleSystems.Length; i++)
                {
                    if(particleSystems[i].IsAlive())
                    {
                        return;
                    }
                }
            }

            // Cleared before the RPC so DestroyNow is requested once rather than every frame.
            m_WaitingToDestroy = false;

            uLink.NetworkView.Get(this).RPC("DestroyNow", uLink.RPCMode.Server);
        }

        string currentState;
        if( m_AnimationController != null && m_AnimationController.GetAnimPlayingOnLayer(0, out currentState) )
        {
            if (m_AnimationHandlers.ContainsKey(currentState))
            {
                m_AnimationHandlers[currentState]();
            }
            else
            {
                Logging.Logger.Error(GameLog.PLAYER, "(SpawnedEntityAnimator - Missing animation handler for " + currentState);
            }
        }
    }

    void HandleSpawn()
    {
        // Idle's handler does nothing, so the entity stays in Idle until RequestDespawn starts an
        // exit animation.
        if (m_AnimationController != null && m_AnimationController.IsAnimFinished("Spawn"))
        {
            m_AnimationController.PlayAnim("Idle");
        }
    }

    void HandleDespawn()
    {
        if (m_AnimationController != null && m_AnimationController.IsAnimFinished("Despawn"))
        {
            // Starts the destruction wait in Update; HandleExplosion below follows the same path.
            m_WaitingToDestroy = true;
            if( m_ModuleController )
            {
                m_ModuleController.StopForDurationVFX();
            }
        }
    }

    void HandleExplosion()
    {
        if (m_AnimationController != null && m_AnimationController.IsAnimFinished("Explosion"))
        {
            m_WaitingToDestroy = true;
            if (m_ModuleController)
            {
                m_ModuleController.StopForDurationVFX();
            }
        }
    }

    void HandleIdle()
    {
    }

    [RPC]
    void RequestDespawn(bool explode)
    {
        if (m_AnimationController != null)
        {
            if (explode)
            {
                // A length of exactly 0 is treated as no explosion animation: all mesh and skinned
                // mesh renderers are hidden at once, and the wait for destruction begins without
                // animating.
                if (m_AnimationController.GetAnimationLength("Explosion") == 0)
                {
                    MeshRenderer[] mrs = GetComponentsInChildren<MeshRenderer>();
                    for (int i = 0; i < mrs.Length; i++)
                    {
                        if (mrs[i] != null)
                        {
                            mrs[i].enabled = false;
                        }
                    }

                    SkinnedMeshRenderer[] smrs = GetComponentsInChildren<SkinnedMeshRenderer>();
                    for (int i = 0; i < smrs.Length; i++)
                    {
                        if (smrs[i] != null)
                        {
                            smrs[i].enabled = false;
                        }
                    }

                    m_WaitingToDestroy = true;
                    if (m_ModuleController)
                    {
                        m_ModuleController.StopForDurationVFX();
                    }

                }
                else
                {
                    m_AnimationController.PlayAnim("Explosion");
                }
            }
            else
            {
                m_AnimationController.PlayAnim("Despawn");
            }
        }
        else
        {
            // With no AnimationController, both despawn kinds skip animation and go straight to
            // the destruction wait.
            m_WaitingToDestroy = true;
            if (m_ModuleController)
            {
                m_ModuleController.StopForDurationVFX();
            }
        }
    }
}
