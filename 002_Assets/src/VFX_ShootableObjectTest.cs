/*
 * Swaps an intact model for a broken one and plays an impact effect. On the ClientOnly trigger
 * path, any entering collider with a Projectile ends that projectile, plays the effect at the
 * collider, breaks the object and removes this component, so it breaks only once. The DestroyItem
 * RPC plays the effect at this object's position and rotation and leaves the component in place.
 */
using talneria;
using UnityEngine;

public class VFX_ShootableObjectTest : uLink.MonoBehaviour
{
    public bool ClientOnly = true;

    public GameObject whole;

    public GameObject broken;

    public GameObject onImpactVFX;

    [ObjectiveId]
    public int objective;

    private GameObject onImpactVFXClone;

    public float knockbackAmount = 500f;

    public float knockbackAngle = 30f;

    public float impactRadius = 8f;

    public float HitRadius = 20f;

    private void Awake()
    {
        // If either model is missing the component disables itself; otherwise it starts in the
        // intact state.
        if (whole == null || broken == null)
        {
            base.enabled = false;
        }
        else
        {
            whole.SetActive(true);
            broken.SetActive(false);
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (ClientOnly)
        {
            Projectile component = other.GetComponent<Projectile>();
            if (!(component == null))
            {
                component.m_Life = 0f;
                VisualEffect.Play(onImpactVFX, other.transform.position, 0u, base.gameObject, null, null);
                whole.SetActive(false);
                broken.SetActive(true);
                // Removes only this component; the broken model stays shown.
                Object.Destroy(this);
            }
        }
    }

    [UnityEngine.RPC]
    private void DestroyItem()
    {
        VisualEffect.Play(onImpactVFX, base.transform.position, base.transform.rotation, 0u, base.gameObject, null, null);
        whole.SetActive(false);
        broken.SetActive(true);
    }
}
