/*
 * Drives a guard's legacy Animation component. It loops the default idle, and a coroutine plays a
 * random incidental clip after each random wait, then returns to idle. When a Player-tagged
 * collider enters the trigger and a random roll passes SaluteChance, every running coroutine is
 * stopped and a random salute clip plays. After the salute, idle and the incidental loop start
 * again. PlayAnim adds a clip to the component the first time it is used and waits for it to
 * finish.
 */
using UnityEngine;
using System.Collections;
using WelreLia;

public class DoorGuardBehaviour : MonoBehaviour {

    public float IncidentalTimeMin = 5.0f;
    public float IncidentalTimeMax = 10.0f;
    public AnimationClip[] TimeBasedIncidentalIdle = new AnimationClip[0];

    [Range(0.0f, 1.0f)]
    public float SaluteChance = 0.5f;
    public AnimationClip[] ProximityBasedSaluteAnim = new AnimationClip[0];

    public AnimationClip DefaultIdle;

    private UnityEngine.Animation animComp;

    void Start(){
        // Must be assigned before PlayDefaultIdle, which plays through animComp.
        animComp = animation;

        PlayDefaultIdle();
        StartCoroutine(PlayTimeBasedIncidentalIdle());
    }

    IEnumerator PlayTimeBasedIncidentalIdle() {
        while(true) {
            // Random.Range with floats includes both ends, so with the defaults each wait lasts
            // from 5 to 10 seconds.
            yield return new WaitForSeconds(Random.Range(IncidentalTimeMin, IncidentalTimeMax));
            int incidentalAnimIdx = Random.Range(0, TimeBasedIncidentalIdle.Length);
            yield return StartCoroutine(PlayAnim(TimeBasedIncidentalIdle[incidentalAnimIdx]));
            PlayDefaultIdle();
        }
    }

    IEnumerator SaluteWhenBotWithinRange() {
        int idx = Random.Range(0, ProximityBasedSaluteAnim.Length);
        yield return StartCoroutine(PlayAnim(ProximityBasedSaluteAnim[idx]));
        PlayDefaultIdle();
        // OnTriggerEnter stopped the incidental loop, so it is restarted here once the salute
        // ends.
        StartCoroutine(PlayTimeBasedIncidentalIdle());
    }

    void OnTriggerEnter(Collider triggerer) {
        if(triggerer.tag == "Player" && Random.Range(0.0f, 1.0f) <= SaluteChance) {
            StopAllCoroutines();
            StartCoroutine(SaluteWhenBotWithinRange()); 
        }
    }
	
    IEnumerator PlayAnim(AnimationClip anim) {       
        if(anim != null) {
            if(animComp.GetClip(anim.name) == null) {
                animComp.AddClip(anim, anim.name);
            }
            if(animComp.Play(anim.name, PlayMode.StopAll)) {
                // Looping clips never stop on their own, so only their length is waited out; Once
                // and Default clips are polled each frame until the component stops playing them.
                if (anim.wrapMode != WrapMode.Once && anim.wrapMode != WrapMode.Default) {
                    yield return new WaitForSeconds(anim.length);
                }
                else {
                    while (animComp.IsPlaying(anim.name)) {
                        yield return null;
                    }
                    yield break;
                }
            }
        }//end if anim transe is not null
    }

    void PlayDefaultIdle() {
        if(animComp.GetClip(DefaultIdle.name) == null) {
            animComp.AddClip(DefaultIdle, DefaultIdle.name);
        }
        animComp.Play(DefaultIdle.name, PlayMode.StopAll);
    }
}
