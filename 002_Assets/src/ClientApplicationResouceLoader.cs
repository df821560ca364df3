/*
 * Makes sure the scene has a skidmark manager and an exhaust-smoke particle emitter, reusing ones
 * already present or creating them from prefabs loaded through Resources. Refresh runs once at
 * Start and again whenever the client application reports the IN_GAME state, through a handler
 * subscribed in OnEnable and removed in OnDisable. Each failed load, instantiation or lookup is
 * logged under the player-vehicle log, and the remaining steps still run.
 */
using Logging;
using UnityEngine;

public class ClientApplicationResouceLoader : MonoBehaviour
{
    #region Private Data
    /// <summary>
    /// Set by a scene-wide search by type on every Refresh, whether the manager already existed or
    /// was just created.
    /// </summary>
    private SkidmarkManager m_Skidmarks;

    /// <summary>
    /// Emitter found in the ExhaustSmoke object or any of its children.
    /// </summary>
    private ParticleEmitter m_ExhaustSmoke;
    /// <summary>
    /// Either the scene object named ExhaustSmoke or a new instance of the prefab.
    /// </summary>
    private GameObject m_ExhaustSmokeGO;
    #endregion Private Data

    private void Start()
    {
        Refresh();
    }

    private void OnEnable()
    {
        // Paired with the removal in OnDisable, so a disabled loader gets no state changes.
        ClientApplication.OnClientApplicationStateChanged += ClientStateChanged;
    }

    private void OnDisable()
    {
        ClientApplication.OnClientApplicationStateChanged -= ClientStateChanged;
    }

    private void ClientStateChanged(ClientApplication.ClientState inState)
    {
        // Every other state is ignored, so only entering the game triggers a reload.
        if (inState == ClientApplication.ClientState.IN_GAME)
            Refresh();
    }

    /// <summary>
    /// When a SkidmarkManager already exists, none is created, so calling this again does not add
    /// more of them.
    /// </summary>
    public void Refresh()
    {
        //Load Skidmark Manager
        m_Skidmarks = (SkidmarkManager)FindObjectOfType(typeof(SkidmarkManager));
        if (m_Skidmarks == null)
        {
            GameObject skidmarkManager = Resources.Load("Vehicle Effect Components/SkidmarkManager") as GameObject;
            if (skidmarkManager != null)
            {
                // The new instance is not stored directly; the scene is searched again, which
                // finds its SkidmarkManager only if the prefab has one.
                GameObject mObject = Instantiate(skidmarkManager) as GameObject;
                if (mObject == null)
                {
                    Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to create instance of Vehicle Effect Components/SkidmarkManager as GameObject");
                }

                m_Skidmarks = (SkidmarkManager)FindObjectOfType(typeof(SkidmarkManager));
                if (m_Skidmarks == null)
                {
                    Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to find instance of Vehicle Effect Components/SkidmarkManager after creating it.");
                }
            }
            else
            {
                Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to load Vehicle Effect Components/SkidmarkManager as GameObject");
            }
        }

        //Load ExhaustSmoke effect
        m_ExhaustSmokeGO = GameObject.Find("ExhaustSmoke");
        if (m_ExhaustSmokeGO != null)
        {
            // If the named object exists but has no emitter in its hierarchy, a prefab instance
            // replaces the reference, and the object that was found stays in the scene.
            m_ExhaustSmoke = (ParticleEmitter)m_ExhaustSmokeGO.GetComponentInChildren(typeof(ParticleEmitter));
            if (m_ExhaustSmoke == null)
            {
                GameObject exhaustSmoke = Resources.Load("Vehicle Effect Components/ExhaustSmoke") as GameObject;
                if (exhaustSmoke != null)
                {
                    m_ExhaustSmokeGO = Instantiate(exhaustSmoke) as GameObject;
                    if (m_ExhaustSmokeGO == null)
                    {
                        Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to create instance of Vehicle Effect Components/ExhaustSmoke as GameObject");
                    }

                    m_ExhaustSmoke = (ParticleEmitter)m_ExhaustSmokeGO.GetComponentInChildren(typeof(ParticleEmitter));
                    if (m_ExhaustSmoke == null)
                    {
                        Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to find instance of Vehicle Effect Components/ExhaustSmoke after creating it.");
                    }
                }
                else
                {
                    Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to load Vehicle Effect Components/ExhaustSmoke as GameObject");
                }
            }
        }
        else
        {
            // GameObject.Find only returns active objects, so an inactive ExhaustSmoke also leads
            // to creating a new instance here.
            GameObject exhaustSmoke = Resources.Load("Vehicle Effect Components/ExhaustSmoke") as GameObject;
            if (exhaustSmoke != null)
            {
                m_ExhaustSmokeGO = Instantiate(exhaustSmoke) as GameObject;
                if (m_ExhaustSmokeGO == null)
                {
                    Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to create instance of Vehicle Effect Components/ExhaustSmoke as GameObject");
                }

                m_ExhaustSmoke = (ParticleEmitter)m_ExhaustSmokeGO.GetComponentInChildren(typeof(ParticleEmitter));
                if (m_ExhaustSmoke == null)
                {
                    Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to find instance of Vehicle Effect Components/ExhaustSmoke after creating it.");
                }
            }
            else
            {
                Logger.Error(GameLog.PLAYER_VEHICLE, "ClientApplicationResouceLoader::Start - failed to load Vehicle Effect Components/ExhaustSmoke as GameObject");
            }
        }
    }
}
