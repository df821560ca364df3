/*
 * When a Player-tagged collider of the matching gameplay faction enters, or any player when the
 * faction is NO_FACTION, this instantiates VFXtimeline at this transform. If the instance has a
 * Timeline, it gets this object as owner and parent.
 */
using System;
using global::UnityEngine;
using FactionMapping = FactionUtils;

[global::UnityEngine.RequireComponent(typeof(global::UnityEngine.BoxCollider))]
public class PlayerSensorTrigger_PlayVFX : global::UnityEngine.MonoBehaviour
{
    private void OnTriggerEnter(global::UnityEngine.Collider other)
    {
        global::UnityEngine.GameObject gameObject = other.gameObject;
        if (gameObject.tag == "Player" && (this.gameplayFaction == FactionMapping.GetGameplayFactionFromFaction(global::FactionProvider.GetFaction(gameObject, true)) || this.gameplayFaction == GameplayFactionId.NO_FACTION))
        {
            // Each qualifying entry spawns a new instance, and vfx keeps only the latest one.
            this.vfx = global::UnityEngine.Object.Instantiate(this.VFXtimeline, base.transform.position, base.transform.rotation) as global::UnityEngine.GameObject;
            if (this.vfx)
            {
                global::Timeline component = this.vfx.GetComponent<global::Timeline>();
                if (component)
                {
                    component.owner = base.gameObject;
                    component.transform.parent = base.transform;
                }
            }
        }
    }

    public global::UnityEngine.GameObject VFXtimeline;

    private global::UnityEngine.GameObject vfx;

    public global::System.Boolean oneShot;

    public GameplayFactionId gameplayFaction;
}
