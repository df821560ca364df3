/*
 * Plays the visuals and audio of a meteor through launch, impact, arrival and despawn. Start
 * spawns a trail effect and an in-air object as children and posts the launch audio, unless
 * MeteorArrived has already run. The ImpactEffect RPC stops the launch sound and plays the impact.
 * MeteorArrived removes the in-air visuals, and OnDisable plays the expire effect and the despawn
 * sound.
 */
using System.Runtime.CompilerServices;
using UnityEngine;
using Fabric;

public class MeteorComponent : uLink.MonoBehaviour
{
    public GameObject impactEffectPrefab;
    public GameObject trailEffectPrefab;
    public GameObject expireEffectPrefab;
    public GameObject inAirPrefab;
    public GameObject onGroundPrefab;
    private VisualEffect trailEffect;
    private GameObject inAirObject;
    public bool damageOnImpact = false;
    public string launchAudio;
    public string impactAudio;
    public string despawnAudio;
    private bool arrived;

    private void Start()
    {
        // If the arrival RPC is handled before Start, the launch visuals and launch audio are
        // skipped.
        if(!arrived)
        {
            if(trailEffectPrefab)
            {
                trailEffect = VisualEffect.Play(trailEffectPrefab, transform.position, transform.rotation, 0);
                // Parented so the trail moves with the meteor.
                trailEffect.transform.parent = transform;
            }

            if(inAirPrefab)
            {
                inAirObject = (GameObject)( Object.Instantiate( inAirPrefab, transform.position, transform.rotation ) );
                inAirObject.transform.parent = transform;
            }
            AudioManager.PostEvent( launchAudio, ActionType.PlaySound, gameObject );
        }

    }

    [RPC]
    private void ImpactEffect(){
        if(impactEffectPrefab){
            VisualEffect.Play( impactEffectPrefab, gameObject );
        }
        // Stops the launch sound that Start posted.
        AudioManager.PostEvent( launchAudio, ActionType.StopSound, gameObject );
        AudioManager.PostEvent( impactAudio, gameObject, null );
    }

    [RPC]
    private void MeteorArrived(){
        arrived = true;
        if(inAirObject){
            Destroy( inAirObject );
            // References are cleared so that a repeated arrival call skips both.
            inAirObject = null;
        }
        if(trailEffect){
            trailEffect.Stop();
            trailEffect = null;
        }
    }

    private void OnDisable()
    {
        if(expireEffectPrefab){
            VisualEffect.Play( expireEffectPrefab, transform.position, transform.rotation );
        }
        AudioManager.PostEvent( despawnAudio, gameObject, null );
    }
}
