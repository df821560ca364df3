/*
 * A trigger object that breaks when touched by a Player- or Explosive-tagged collider, or by any
 * collider carrying a Projectile. It plays onImpactVFX at its own position or the projectile's,
 * sets that projectile's m_Life to 0, and destroys itself.
 */
using UnityEngine;

public class VFX_ShootableObjectTest1 : MonoBehaviour 
{

    public GameObject onImpactVFX;

    void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.tag == "Player" || col.gameObject.tag == "Explosive")
        {
            DoDestruction(transform.position);
        }
        else
        {
            Projectile projectile =col.GetComponent<Projectile>();
            if (projectile != null)
                DoDestruction(col.transform.position, projectile);
        }  
    }

    void DoDestruction(Vector3 pos, Projectile projectile = null)
    {
        if (projectile != null)
            projectile.m_Life = 0;

        VisualEffect.Play(onImpactVFX, pos, transform.rotation);
        Destroy(gameObject);
    }
}
