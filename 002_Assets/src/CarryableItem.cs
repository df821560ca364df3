/*
 * Receives network RPCs that move an item between a carrier and the ground, and change its
 * visibility, HUD and effects. ReplicateParent and SetGroundPosition set the shared parent and
 * offset fields. LateUpdate then reads those fields every frame to keep the item on its carrier.
 * The HUD component is cached in uLink_OnNetworkInstantiate, so HUD steps in the RPCs are skipped
 * until that callback has run. Start attaches optional debuff and carry-effect modules, looked up
 * by their ids.
 */
using System.Collections.Generic;
using WelreLia;
using UnityEngine;
using NetworkView = uLink.NetworkView;
using NetworkViewID = uLink.NetworkViewID;
using RPC = UnityEngine.RPC;
using Vector3 = UnityEngine.Vector3;

#pragma warning disable 618

/// Faction owned flag which can be picked up by a capturer
public class CarryableItem : uLink.MonoBehaviour
{
    private const float groundTimeBeforePickup = 0.1f;

    /// <summary>
    /// Determines whether the carried item should have Item Carried VFX
    /// </summary>
    public bool DoCarryVFX = false;

    /// <summary>
    /// Has this item been captured by someone?
    /// </summary>
    public bool ItemCarried = false;

    /// <summary>
    /// How long does it take for the item to move back to the base?
    /// </summary>
    public float respawnTime;

    public int scoreValue = 0;
    public bool destroyOnDeath = false;
    public float groundTimeBeforeReturn;
    public float destroywhencapped;
    public bool hideWhenPicked;

    /// <summary>
    /// For giving the flag to the opposite team
    /// </summary>
    public bool TakeAndStealMode = false;

    /// <summary>
    /// Create Locator radar beam for the player? (only win conditions when true)
    /// </summary>
    [ContentField]
    public int HUDLocatorObjective = 0;

    /// <summary>
    /// Should the respawn happen?
    /// </summary>
    public bool shouldRespawn = true;

    /// <summary>
    /// Should the flag return to base when no carriers?
    /// </summary>
    public bool shouldReturn = true;

    /// <summary>
    /// When dropped the HUD text
    /// </summary>
    public TextID dropText;

    public bool droppable = true;

    /// <summary>
    /// VFX to play for this flag whilst at Base
    /// </summary>
    public GameObject idleVFXTimeline;

    /// <summary>
    /// VFX to play when flag despawns
    /// </summary>
    public GameObject despawnVFXTimeline;

    public List<LogicGate.Output> pickedUpOutputs;
    public List<LogicGate.Output> droppedOutputs;
    public List<LogicGate.Output> destroyedOutputs;
    public List<LogicGate.Output> capturedOutputs;

    private Vector3 m_Offset = Vector3.zero;
    private GameObject parent = null;

    [ContentField]
    public int CarryVFX = 0;

    [ContentField]
    public int DeBuff = 0;

    public int WaitBeforeApply;
    public int WaitPerStack = 0;

    public bool DeBuffOverRide = false;

    [ContentField]
    public int IsEnemyFlagCarried = 0;
    [ContentField]
    public int DestroyOtherFlag;

    [RPC]
    void SetState(ItemState a)
    {
        if (hideWhenPicked)
        {
            if (a == ItemState.BeingCarried)
            {
                SetVisible(false);
            }
            else
            {
                SetVisible(true);
            }
        }
    }

    public enum ItemState
    {
        OnBase,
        OnGround,
        BeingCarried
    }

    /// <summary>
    /// Shorthand for attaching with no offset; passing null detaches, and the item then stays where
    /// it last was.
    /// </summary>
    public void SetParent(GameObject parent)
    {
        SetParent(parent, Vector3.zero);
    }

    public void SetParent(GameObject parent, Vector3 offset)
    {
        this.parent = parent;
        m_Offset = offset;

        // Snaps to the parent at once, so the item does not sit at its old spot until the next
        // LateUpdate; rotation is copied only there.
        if (parent)
        {
            transform.position = parent.transform.position + m_Offset;
        }
    }

    /// <summary>
    /// Keeps the item at parent position plus offset and gives it the parent's rotation each frame.
    /// With no parent the transform is left alone, so a ground position set elsewhere holds.
    /// </summary>
    private void LateUpdate()
    {
        if (parent != null)
        {
            transform.position = parent.transform.position + m_Offset;
            transform.rotation = parent.transform.rotation;
        }
    }

    private void Start()
    {
        // DeBuff and CarryVFX are passed as module ids. Each module that is found is instantiated
        // as a child of this item, and a missing one is skipped.
        ModuleData debuff = ModuleManager.GetModule(DeBuff);
        if (debuff != null)
        {
            InternalConfigUtils.InstantiateAsChild(this, ref debuff);
        }

        ModuleData vfxCarry = ModuleManager.GetModule(CarryVFX);
        if (vfxCarry != null)
        {
            InternalConfigUtils.InstantiateAsChild(this, ref vfxCarry);
        }
    }

    private CarriedItemHUDComponent hudComponent;

    /// <summary>
    /// Until this runs, hudComponent is null, and every HUD call in the RPCs below is skipped.
    /// </summary>
    private void uLink_OnNetworkInstantiate()
    {
        hudComponent = GetComponent<CarriedItemHUDComponent>();
    }

    [RPC]
    private void ReplicateParent(NetworkViewID pid)
    {
        if (pid == NetworkViewID.unassigned)
        {
            SetParent(null);

            if (hudComponent)
            {
                hudComponent.Show();
            }
        }
        else
        {
            NetworkView view = uLink.NetworkView.Find(pid);

            if (view)
            {
                SetParent(view.gameObject, Vector3.up * 2);

                if (hudComponent)
                {
                    hudComponent.SetCarrier(view.gameObject);
                }
            }
            else
            {
                SetParent(null);
            }
        }

        // The idle effect plays on the carrier only when one was attached. It is kept in
        // idleEffect so that Despawn or DespawnCapture can stop it.
        if (parent != null)
        {
            if (idleVFXTimeline != null)
            {
                idleEffect = VisualEffect.Play(idleVFXTimeline, parent);
            }
        }
    }

    [RPC]
    private void SetGroundPosition(Vector3 pos)
    {
        // Detaching first matters: with a parent still set, LateUpdate would pull the item back
        // onto the carrier on the next frame.
        SetParent(null);
        transform.position = pos;
    }

    private VisualEffect idleEffect;

    [RPC]
    void Despawn()
    {
        if (idleEffect != null)
        {
            idleEffect.Stop(false, false);
            idleEffect = null;
        }

        if (despawnVFXTimeline != null && parent != null)
        {
            VisualEffect.Play(despawnVFXTimeline, parent);
        }
    }

    /// <summary>
    /// Despawn the flag when it is captured
    /// </summary>
    [RPC]
    void DespawnCapture()
    {
        if (idleEffect != null)
        {
            idleEffect.Stop(false, false);
            idleEffect = null;
        }

        if (despawnVFXTimeline != null && parent != null)
        {
            VisualEffect.Play(despawnVFXTimeline, parent);
        }

        // After the shared despawn steps, finds the child with this name and calls
        // DoContinue(false) on its animation-event control; if either is absent, nothing more
        // happens.
        GameObject child = gameObject.FindChildGameObjectByName("TU_LD_Flag", true);
        if(child)
        {
            VFX_AnimationEventControl eventControl = child.GetComponentInChildren<VFX_AnimationEventControl>();
            if(eventControl)
            {
                eventControl.DoContinue(false);
            }
        }
    }

    private void SetVisible(bool b)
    {   
        FactionComponent f = GetComponent<FactionComponent>();
        FactionMeshComponent m = GetComponent<FactionMeshComponent>();

        if (f)
        {
            GameplayFactionId faction = f.faction;
            if (faction == GameplayFactionId.AUTOBOT)
            {
                if (m)
                {
                    m.AutobotMesh.SetActive(b);
                }
            }
            else if (faction == GameplayFactionId.DECEPTICON)
            {
                if (m)
                {
                    m.DecepticonMesh.SetActive(b);
                }
            }
            else
            {
                if (m)
                {
                    m.NeutralMesh.SetActive(b);
                }
            }
        }

        RadarMarker rm = GetComponent<RadarMarker>();
        if (rm)
        {
            rm.enabled = b;
        }
    }

    [RPC]
    private void SetVisibility(Faction faction, bool display)
    {
        if (hudComponent && faction == NetworkUserSingleton.instance.GetFaction(true))
        {
            hudComponent.enabled = display;
        }
    }


    [RPC]
    void Dropped()
    {
        if (dropText != 0)
        {
            IGameUI.PrimaryNotification(dropText, true);
        }
    }
}
