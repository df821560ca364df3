/*
 * Switches an object between an idle and an active animation and, for Autobot or Decepticon
 * objects, the matching sound events. Start registers the two clips on the first Animation found
 * in the hierarchy, picks the audio set by faction, then enters the idle state. SetActive,
 * callable as an RPC, flips between the states after that.
 */
using System;
using uLink;
using UnityEngine;
using Fabric;
using Logging;

public class MultiUserInteractAnimationComponent : uLink.MonoBehaviour {
    [Serializable]
    public class AudioSet {
        public string idle;
        public string active;
        public string start;
        public string end;
    }
    public AnimationClip activeAnim;
    public AnimationClip idleAnim;
    public AudioSet autobotAudioSet;
    public AudioSet decepticonAudioSet;

    /// <summary>
    /// Stays null for any faction other than the two handled in Start, in which case only
    /// animations play.
    /// </summary>
    AudioSet audioSet;
    Animation animationComponent;

    void Start() {
        animationComponent = GetComponentInChildren<Animation>();

        if (!animationComponent) {
            Logger.Error(GameLog.GAME_COMPONENTS, "Found no animation component in child heirarchy");
        } else {
            animationComponent.AddClip(activeAnim, "Active");
            animationComponent.AddClip(idleAnim, "Idle");
        }

        switch (FactionProvider.GetFaction(gameObject)) {
            case Faction.AUTOBOT:
                audioSet = autobotAudioSet;
                break;
            case Faction.DECEPTICON:
                audioSet = decepticonAudioSet;
                break;
        }

        InitialiseIdle();
    }

    /// <summary>
    /// Returns to idle but does not pick a new audio set for the changed faction.
    /// </summary>
    void OnFactionChanged() {
        InitialiseIdle();
    }

    void InitialiseIdle() {
        SetActive(false);
    }

    [RPC]
    void SetActive(bool active) {
        if (audioSet == null) {
            PlayAnim(active ? "Active" : "Idle");
            return;
        }

        // Entering active starts the active sound, stops the idle sound and posts the start event
        // once; blank event names are skipped.
        if (active) {
            PlayAnim("Active");

            if (!StringUtils.IsNullOrWhiteSpace(audioSet.active)) {
                AudioManager.PostEvent(audioSet.active, ActionType.PlaySound, gameObject);
            }

            if (!StringUtils.IsNullOrWhiteSpace(audioSet.idle)) {
                AudioManager.PostEvent(audioSet.idle, ActionType.StopSound, gameObject);
            }

            if (!StringUtils.IsNullOrWhiteSpace(audioSet.start)) {
                AudioManager.PostEvent(audioSet.start, gameObject);
            }
        } else {
            if (!StringUtils.IsNullOrWhiteSpace(audioSet.active)) {
                AudioManager.PostEvent(audioSet.active, ActionType.StopSound, gameObject);
            }

            if (!StringUtils.IsNullOrWhiteSpace(audioSet.idle)) {
                AudioManager.PostEvent(audioSet.idle, ActionType.PlaySound, gameObject);
            }

            if (!StringUtils.IsNullOrWhiteSpace(audioSet.end)) {
                AudioManager.PostEvent(audioSet.end, gameObject);
            }

            PlayAnim("Idle");
        }
    }

    void PlayAnim(string animName) {
        if (animationComponent) {
            // StopAll stops every other playing clip on this Animation before the named one plays;
            // the name must match a clip added in Start.
            animationComponent.Play(animName, PlayMode.StopAll);
        } else {
            Logger.Error(GameLog.GAME_COMPONENTS, "GameObject has no animation component", this);
        }
    }
}
