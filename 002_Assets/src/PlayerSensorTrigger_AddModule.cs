/*
 * On Start, looks up the module for the objective id and, if one exists, instantiates it as a
 * child. Two RPCs act on clients. DropPodFall plays the drop-pod timeline effect at this transform
 * when play is true. ActivateItem sets ComponentToEnable (only when TimeEnabled is 0) and
 * GameObjectToEnable to the given active state.
 */
using System;
using global::UnityEngine;
using talneria;
using PrefabSpawner = InternalConfigUtils;

public class PlayerSensorTrigger_AddModule : global::uLink.MonoBehaviour
{
    private void Start()
    {
        global::ModuleData module = global::ModuleManager.GetModule(this.objective);
        if (module)
        {
            PrefabSpawner.InstantiateAsChild<global::ModuleData>(this, ref module);
        }
    }

    [global::UnityEngine.RPC]
    private void DropPodFall(global::System.Boolean play)
    {
        if (this.DropPodTimeline && play)
        {
            global::VisualEffect.Play(this.DropPodTimeline, base.transform.position, base.transform.rotation, 0u, null, null, null);
        }
    }

    [global::UnityEngine.RPC]
    private void ActivateItem(global::System.Boolean active)
    {
        // The component is switched only while TimeEnabled is 0; GameObjectToEnable is switched
        // regardless.
        if (this.TimeEnabled == 0 && this.ComponentToEnable)
        {
            // A Collider is not a MonoBehaviour, so the two casts cover the two enable-able kinds.
            // Any other component type is left alone.
            global::UnityEngine.Collider collider = this.ComponentToEnable as global::UnityEngine.Collider;
            global::UnityEngine.MonoBehaviour monoBehaviour = this.ComponentToEnable as global::UnityEngine.MonoBehaviour;
            if (collider)
            {
                collider.enabled = active;
            }
            else if (monoBehaviour)
            {
                monoBehaviour.enabled = active;
            }
        }
        if (this.GameObjectToEnable)
        {
            this.GameObjectToEnable.SetActive(active);
        }
    }

    [ObjectiveId]
    public global::System.Int32 objective;

    public global::System.Boolean oneShot;

    public GameplayFactionId gameplayFaction;

    public bool RobotOnly = true;

    public float knockbackAmount = 500.0f;

    public float knockbackAngle = 30.0f;

    public float impactRadius = 8.0f;

    public int TimeToEnable = 10;

    public global::UnityEngine.Component ComponentToEnable;

    public global::UnityEngine.GameObject DropPodTimeline;

    public global::UnityEngine.GameObject GameObjectToEnable;

    public int TimeEnabled;

    private global::UnityEngine.GameObject dropPod;

    private PlayerStateInfo m_PlayerState;
}
