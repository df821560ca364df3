/*
 * Spawns a list of visual effects around this object and keeps every spawned effect so that all of
 * them can be stopped and destroyed together. Nothing spawns until the streamed prefab assets are
 * loaded. Without distance culling, spawning happens on enable or on the streaming callback. With
 * distance culling, Update spawns when the main camera comes within range and tears the effects
 * down when it moves away. Each entry can be dropped onto colliders below it with a downward
 * raycast, and disabling destroys everything spawned.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;

/// <summary>
/// One effect to spawn: its prefab, an optional spawn object that falls back to the instancer,
/// whether it plays detached in world space, and an optional Target handed to the effect.
/// </summary>
[Serializable]
public class VFXDetails
{
    [PrefabAssetStreamMe((ushort)0)]
    public GameObject m_effectPrefab;

    public GameObject m_spawnPosition;

    public bool m_worldSpace;

	public Transform m_Target;
}

/// <summary>
/// Settings for the downward raycast. The ray starts collisionDropHeightOffset above the spawn
/// point and runs collisionDropDistance down. The penetrate option spawns at every hit instead of
/// only the first.
/// </summary>
[Serializable]
public class VFXDropToCollision_Data
{
    public bool m_dropToCollision;

    public float m_collisionDropHeightOffset;

    public float m_collisionDropDistance;

    public bool m_penetrateCollision;
}

public class VisualEffectInstancer : MonoBehaviour
{
    public List<VFXDetails> m_VFXList = new List<VFXDetails>();

    public VFXDropToCollision_Data m_DropToCollisionData;

    public bool m_distanceCull = true;

    public bool m_distanceCullFar;

    private List<VisualEffect> m_visualEffectList = new List<VisualEffect>();

    private bool m_VFXenabled;

    public bool m_zombieParticles = true;

    /// <summary>
    /// Static, and reassigned to the same Default and ReflectingElements mask by every instance's
    /// Awake.
    /// </summary>
    private static int layerDropMask;

    private void Awake()
    {
        layerDropMask = Layers.DefaultBit | Layers.ReflectingElementsBit;
    }

    private void OnEnable()
    {
        // Only the non-culled case spawns here; if assets are not loaded yet,
        // OnPrefabAssetsStreamed spawns them later.
        if (!m_distanceCull && PrefabAssetStreamer.AssetsAreLoaded(this))
        {
            EnableVFX();
        }
    }

    private void OnPrefabAssetsStreamed()
    {
        if (!m_distanceCull)
        {
            EnableVFX();
        }
    }

    private void OnDisable()
    {
        DestroyEffect();
    }

    private void DestroyEffect()
    {
        foreach (VisualEffect visualEffect in m_visualEffectList)
        {
            if (visualEffect != null)
            {
                // Null entries are skipped. Clearing the list and the flag afterwards lets Update
                // spawn the effects again later.
                visualEffect.Stop(m_zombieParticles, false);
                UnityEngine.Object.Destroy(visualEffect.gameObject);
            }
        }
        m_visualEffectList.Clear();
        m_VFXenabled = false;
    }

    private void Update()
    {
        if (m_distanceCull)
        {
            Camera main = Camera.main;
            if (main != null)
            {
                // Ranges are squared: 6400 is 80 units and 160000 is 400 units. A camera 100 units
                // away (square 10000) tears down the near mode but keeps the far mode.
                if (!m_distanceCullFar && Vector3Extensions.SqrDistance(main.transform.position, transform.position) < 6400f)
                {
                    if (!m_VFXenabled && PrefabAssetStreamer.AssetsAreLoaded(this))
                    {
                        EnableVFX();
                    }
                }
                else if (m_distanceCullFar && Vector3Extensions.SqrDistance(main.transform.position, transform.position) < 160000f)
                {
                    if (!m_VFXenabled && PrefabAssetStreamer.AssetsAreLoaded(this))
                    {
                        EnableVFX();
                    }
                }
                else if (m_VFXenabled)
                {
                    // Calls OnDisable directly, so the effects are destroyed while the component
                    // stays enabled and can respawn when the camera returns.
                    OnDisable();
                }
            }
        }
    }

    private void EnableVFX()
    {
        foreach (VFXDetails m_VFX in m_VFXList)
        {
            GameObject gameObject = ((!m_VFX.m_spawnPosition) ? base.gameObject : m_VFX.m_spawnPosition);
            if (!m_DropToCollisionData.m_dropToCollision)
            {
                if (m_VFX.m_worldSpace)
                {
                    PlayVFX(m_VFX.m_effectPrefab, null, gameObject.transform.position, m_VFX.m_Target);
                }
                else
                {
                    this.PlayVFX(m_VFX.m_effectPrefab, gameObject, m_VFX.m_Target);
                }
            }
            else if (m_DropToCollisionData.m_penetrateCollision)
            {
                // Unlike the single-ray branch, a miss here does not fall back to the original
                // position.
                RaycastHit[] array = Physics.RaycastAll(gameObject.transform.position + (Vector3.up * m_DropToCollisionData.m_collisionDropHeightOffset), Vector3.down, m_DropToCollisionData.m_collisionDropDistance, layerDropMask);
                if (array.Length < 1)
                {
                    // No surface below this entry, so it spawns nothing and the next entry is handled.
                    continue;
                }
                for (int i = 0; i < array.Length; i++)
                {
                    this.PlayVFX(m_VFX.m_effectPrefab, m_VFX.m_worldSpace ? null : gameObject, array[i].point, m_VFX.m_Target);
                }
            }
            else if (Physics.Raycast(gameObject.transform.position + (Vector3.up * m_DropToCollisionData.m_collisionDropHeightOffset), Vector3.down, out var hitInfo, m_DropToCollisionData.m_collisionDropDistance, layerDropMask))
            {
                // The effect spawns at the first hit point. It is detached when the entry is world
                // space and otherwise follows the spawn object.
                this.PlayVFX(m_VFX.m_effectPrefab, m_VFX.m_worldSpace ? null : gameObject, hitInfo.point, m_VFX.m_Target);
            }
            else
            {
                // On a miss the entry is placed exactly as in the non-drop path.
                Logger.Warning(GameLog.VISUAL_EFFECT, "Raycast had no hits, defaulting to original position", this);
                if (m_VFX.m_worldSpace)
                {
                    PlayVFX(m_VFX.m_effectPrefab, null, gameObject.transform.position, m_VFX.m_Target);
                }
                else
                {
                    this.PlayVFX(m_VFX.m_effectPrefab, gameObject, m_VFX.m_Target);
                }
            }
        }
        // The flag is set even if nothing spawned, so Update will not retry until a teardown.
        m_VFXenabled = true;
    }

    /// <summary>
    /// If the effect carries VFX_AnimationEventControl, its OnEffectKilled event tears down every
    /// effect of this instancer, not just that one.
    /// </summary>
    private void PlayVFX(GameObject effectPrefab, GameObject followTarget, Transform m_Target)
    {
        VisualEffect visualEffect = VisualEffect.Play(effectPrefab, followTarget, null, 0u, 1f, null);
		if (m_Target != null)
		{
			visualEffect.Target = m_Target;
		}
        m_visualEffectList.Add(visualEffect);
        VFX_AnimationEventControl component = visualEffect.GetComponent<VFX_AnimationEventControl>();
        if ((bool)component)
        {
            component.OnEffectKilled += DestroyEffect;
        }
    }

    /// <summary>
    /// With no followTarget the effect spawns at hitpoint; otherwise it attaches to followTarget.
    /// Whenever the prefab is set, the effect is then moved to hitpoint. This overload does not
    /// hook OnEffectKilled.
    /// </summary>
    private void PlayVFX(GameObject effectPrefab, GameObject followTarget, Vector3 hitpoint, Transform m_Target)
    {
        VisualEffect visualEffect = ((!(followTarget != null)) ? VisualEffect.Play(effectPrefab, hitpoint, 0u, null, null, null) : VisualEffect.Play(effectPrefab, followTarget, null, 0u, 1f, null));
        if ((bool)effectPrefab)
        {
            visualEffect.transform.position = hitpoint;
        }
		if (m_Target != null)
		{
			visualEffect.Target = m_Target;
		}
        m_visualEffectList.Add(visualEffect);
    }
}
