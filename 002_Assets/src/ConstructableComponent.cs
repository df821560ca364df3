/*
 * Tracks a networked structure under construction and drives its audio. Awake posts the start
 * sound and begins the looping build sound. A SetConstructionProgress RPC updates the stored
 * progress. The OnFinishBuild RPC ends building: it broadcasts ConstructionFinished to this object
 * and its children, logs the finishing player, swaps the build loop for success, activation and
 * active-loop sounds, and clears the building flag. OnDeath uses that flag to decide whether the
 * failure sound plays.
 */
using UnityEngine;
using System.Collections;
using Logging;
using UidUtils = WelreLia.UidUtils;
using uLink;
using Logger = Logging.Logger;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using RPC = UnityEngine.RPC;

/// <summary>
/// Component for construction structure in levels.
/// To work properly it needs AudioRequire and RadarMarker components.
/// </summary>
public class ConstructableComponent : uLink.MonoBehaviour
{
    public double m_contructionTime = 30;

    public double m_contructionSpeedUpPerEnergon;

    /// <summary>
    /// Starts true and is cleared only in OnFinishBuild, so a structure that dies before finishing
    /// plays the failed sound.
    /// </summary>
    private bool m_isBuilding = true;
    /// <summary>
    /// Stored as received by RPC; GetProgress scales it by 100, so a stored 0.25 reads as 25.
    /// </summary>
    private double m_constructProgress = 0;

    public float m_impactRadius = 20;
    public float m_knockbackAmount = 400;
    public float m_knockbackAngle = 10;
    private LoopingAudio loopingAudio;

    public GameObject m_dropPodTimelinePrefab;
    public GameObject GetDropPodTimelinePrefab()
    {
        return m_dropPodTimelinePrefab;
    }

    /// <summary>
    ///  Which FactionWarSound to play at construction start.
    /// </summary>
    [UIHint("", false)]
    public string m_constructionStartSoundEffect = "Build/Building_Start";

    /// <summary>
    /// Which FactionWarSound to play at looping construction idle.
    /// </summary>
    [UIHint("", false)]
    public string m_constructionIdleSoundEffect = "Build/Building_Loop";

    /// <summary>
    /// Which FactionWarSound to play if construction gets destroyed.
    /// </summary>
    [UIHint("", false)]
    public string m_constructionFailedSoundEffect = "Build/Building_End_Fail";

    /// <summary>
    /// Which FactionWarSound to play if construction completes.
    /// </summary>
    [UIHint("", false)]
    public string m_constructionSuccessfulSoundEffect = "Build/Building_End_Complete";

    /// <summary>
    /// Which FactionWarSound to play at activation time.
    /// </summary>
    [UIHint("", false)]
    public string m_activatedSoundEffect = string.Empty;

    /// <summary>
    /// Which FactionWarSound to loop while active
    /// </summary>
    [UIHint("", false)]
    public string m_activeIdleSoundEffect = string.Empty;

    public double GetProgress()
    {
        return m_constructProgress*100.0f;
    }

    public bool IsBuilding()
    {
        return m_isBuilding;
    }

    /// <summary>
    /// Blank or whitespace ids are skipped, so unset sound fields are never added to or removed
    /// from the looping set.
    /// </summary>
    private void PlayLoopingAudio(string soundid)
    {
        if (!StringUtils.IsNullOrWhiteSpace(soundid))
        {
            loopingAudio.Add(soundid);
        }
    }

    private void StopLoopingAudio(string soundid)
    {
        if (!StringUtils.IsNullOrWhiteSpace(soundid))
        {
            loopingAudio.Remove(soundid);
        }
    }

    public void Awake()
    {
        // Reuses an existing LoopingAudio; only a newly added one is initialised with this
        // object's AudioRequire.
        if ((loopingAudio = gameObject.GetComponent<LoopingAudio>()) == null)
        {
            loopingAudio = gameObject.AddComponent<LoopingAudio>();
            AudioRequire audioRequire = gameObject.GetComponent<AudioRequire>();
            loopingAudio.Init(audioRequire);
        }

        if (!StringUtils.IsNullOrWhiteSpace(m_constructionStartSoundEffect))
        {
            AudioManager.PostEvent(m_constructionStartSoundEffect, gameObject);
        }

        // The build loop starts at once, alongside the one-shot start sound above.
        PlayLoopingAudio(m_constructionIdleSoundEffect);
    }

    [RPC]
    private void SetConstructionProgress(double i)
    {
        m_constructProgress = i;
    }

    [RPC]
    private void OnFinishBuild(NetworkViewID id, bool success)
    {
        Logger.InfoConcat(GameLog.GAME_COMPONENTS, "OnFinishBuild: ", this, ", by: ", id);

        // Reaches every component on this object and its children;
        // DamageStagesVFXComponent.ConstructionFinished is one receiver, and DontRequireReceiver
        // keeps objects without a handler silent.
        gameObject.BroadcastMessage("ConstructionFinished", success, SendMessageOptions.DontRequireReceiver);

        // An NPCDisplayName component is required here, because its displayName is read without a
        // null check.
        var displayNameID = gameObject.GetComponent<NPCDisplayName>().displayName;

        // The kill-log entry is added only when the id resolves to a network view with a
        // NetPlayerClient in its children.
        NetworkView netview = NetworkView.Find(id);
        if(netview != null)
        {
            var player = netview.gameObject.GetComponentInChildren<NetPlayerClient>();

            if (player != null)
            {
                IGameUI.AddGenericKillLog(player.gameObject, "building", TextManager.Text(displayNameID));
            }
        }

        m_isBuilding = false;

        if (!StringUtils.IsNullOrWhiteSpace(m_constructionIdleSoundEffect))
        {
            // The build loop is stopped by posting a StopSound event directly for its id.
            AudioManager.PostEvent(m_constructionIdleSoundEffect, Fabric.ActionType.StopSound, gameObject);
        }

        if (!StringUtils.IsNullOrWhiteSpace(m_constructionSuccessfulSoundEffect))
        {
            AudioManager.PostEvent(m_constructionSuccessfulSoundEffect, gameObject);
        }

        // The activation sound is delayed in a coroutine, while the active idle loop starts at
        // once.
        StartCoroutine(PlayActivatedSoundEffect());
        PlayLoopingAudio(m_activeIdleSoundEffect);
    }

    private IEnumerator PlayActivatedSoundEffect()
    {
        yield return null; // hope the faction-fetch code is done

        FactionComponent factionComponent = GetComponent<FactionComponent>();
        if (factionComponent != null)
        {
            // hack: wait some frames long for the faction to be ready
            int maxFrames = 5;
            // Waits while the faction is unset, for at most 4 more frames: maxFrames goes 5, 4, 3,
            // 2, 1 with a yield each time, and at 0 the loop breaks. The sound below then plays
            // whether or not a faction was found.
            while (factionComponent.faction == GameplayFactionId.NO_FACTION)
            {
                maxFrames--;
                if (maxFrames <= 0)
                    break;
                yield return null;
            }
        }

        if (!StringUtils.IsNullOrWhiteSpace(m_activatedSoundEffect))
        {
            AudioManager.PostEvent(m_activatedSoundEffect, gameObject);
        }
    }

    public void OnDeath(HealthAdjustInfo damageInfo)
    {
        // The failure sound plays only while still building; a finished structure dying makes no
        // failure sound.
        if (IsBuilding() && !StringUtils.IsNullOrWhiteSpace(m_constructionFailedSoundEffect))
        {
            AudioManager.PostEvent(m_constructionFailedSoundEffect, gameObject);
        }

        StopLoopingAudio(m_activeIdleSoundEffect);
    }

    [RPC]
    public void OnEnableRadarMarker()
    {
        RadarMarker rm = GetComponent<RadarMarker>();
        if (rm)
        {
            rm.enabled = true;
        }
    }
}
