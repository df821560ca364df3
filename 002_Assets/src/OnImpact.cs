/*
 * Swaps this object for a prefab when a Player-tagged collider enters its trigger. The new object
 * is placed at this position and either copies this rotation or turns its yaw away from the
 * player. If the spawned object has a Rigidbody anywhere in it, this object is destroyed at once.
 * Otherwise this object is hidden, and each frame Update retries CheckClearForChange until no
 * collider of the new object overlaps the player's collider or wheel colliders. Only then are the
 * new colliders enabled for good and this object destroyed.
 */
using System;
using System.Runtime.CompilerServices;
using global::UnityEngine;

public class OnImpact : MonoBehaviour
{
    private void OnTriggerEnter(Collider other)
    {
        // A non-null m_ChangeTo means a swap is already pending, so further entries are ignored.
        if (this.m_ChangeTo != null)
        {
            return;
        }
        if (other.gameObject.tag == "Player" && this.prefab != null)
        {
            GameObject gameObject = Instantiate(this.prefab) as GameObject;
            if (gameObject != null)
            {
                PhysicsObjectManager.Register(gameObject);
                gameObject.transform.position = base.gameObject.transform.position;
                // Original copies the full rotation. Normalised keeps pitch and roll and replaces
                // the yaw.
                if (this.transformType != TransformType.Normalised)
                {
                    gameObject.transform.rotation = base.gameObject.transform.rotation;
                }
                else
                {
                    Vector3 vector = base.gameObject.transform.position - other.gameObject.transform.position;
                    // Atan2(x, z) gives the yaw in radians measured from +Z, and 57.29578 converts
                    // it to degrees. For example, the vector (1, 0, 0) gives π/2, which is 90°, so
                    // the new object faces away from the player.
                    float num = Mathf.Atan2(vector.x, vector.z);
                    Vector3 eulerAngles = base.gameObject.transform.rotation.eulerAngles;
                    gameObject.transform.rotation = Quaternion.Euler(eulerAngles.x, num * 57.29578f, eulerAngles.z);
                }
                Rigidbody componentInChildren = gameObject.GetComponentInChildren<Rigidbody>();
                this.m_ChangeTo = gameObject;
                this.m_ChangeToColldiers = this.m_ChangeTo.GetComponentsInChildren<Collider>();
                this.m_Collider = other;
                this.m_WheelColliders = other.GetComponentsInChildren<WheelCollider>();
                // Without a Rigidbody, the new object's colliders stay off while this object is
                // hidden, so the player is not shoved by the staged swap.
                if (componentInChildren == null)
                {
                    for (int i = 0; i < this.m_ChangeToColldiers.Length; i++)
                    {
                        this.m_ChangeToColldiers[i].enabled = false;
                    }
                    GameObjectExtensions.SetRenderState(base.gameObject, false);
                    this.CheckClearForChange();
                }
                else
                {
                    UnityEngine.Object.Destroy(base.gameObject);
                }
            }
        }
    }

    private void PushNewObjectOutsideCollidingPlayer()
    {
        bool flag = false;
        for (int i = 0; i < this.m_ChangeToColldiers.Length; i++)
        {
            if (this.m_ChangeToColldiers[i].bounds.Intersects(this.m_Collider.bounds))
            {
                flag = true;
            }
            if (this.m_WheelColliders != null && this.m_WheelColliders.Length != 0)
            {
                for (int j = 0; j < this.m_WheelColliders.Length; j++)
                {
                    if (this.m_ChangeToColldiers[i].bounds.Intersects(this.m_WheelColliders[j].bounds))
                    {
                        flag = true;
                    }
                }
            }
        }
        if (flag)
        {
            Vector3 a = this.m_ChangeTo.transform.position - this.m_Collider.bounds.center;
            if (a.y < 0f)
            {
                a.y = 0f;
            }
            this.m_ChangeTo.transform.position += a * 0.5f;
            this.PushNewObjectOutsideCollidingPlayer();
        }
    }

    private void CheckClearForChange()
    {
        for (int i = 0; i < this.m_ChangeToColldiers.Length; i++)
        {
            // Each collider is enabled before its bounds are read, because Unity reports empty
            // bounds for a disabled collider. It is then disabled again so that only one collider
            // is live during the test.
            this.m_ChangeToColldiers[i].enabled = true;
            if (this.m_ChangeToColldiers[i] != null && this.m_Collider != null)
            {
                if (this.m_ChangeToColldiers[i].bounds.Intersects(this.m_Collider.bounds))
                {
                    this.m_ChangeToColldiers[i].enabled = false;
                    // An overlap leaves every new collider disabled and ends this attempt; Update
                    // retries on the next frame.
                    return;
                }
                if (this.m_WheelColliders != null && this.m_WheelColliders.Length != 0)
                {
                    for (int j = 0; j < this.m_WheelColliders.Length; j++)
                    {
                        if (this.m_WheelColliders[j] != null && this.m_ChangeToColldiers[i].bounds.Intersects(this.m_WheelColliders[j].bounds))
                        {
                            this.m_ChangeToColldiers[i].enabled = false;
                            return;
                        }
                    }
                }
            }
            this.m_ChangeToColldiers[i].enabled = false;
        }
        // Every collider cleared its test, so all of them are re-enabled together before this
        // object is destroyed, which also stops the Update polling.
        for (int k = 0; k < this.m_ChangeToColldiers.Length; k++)
        {
            this.m_ChangeToColldiers[k].enabled = true;
        }
        UnityEngine.Object.Destroy(base.gameObject);
    }

    private void Update()
    {
        // Polls every frame while a swap is pending.
        if (this.m_ChangeTo != null)
        {
            this.CheckClearForChange();
        }
    }

    public GameObject prefab;

    public OnImpact.TransformType transformType;

    private GameObject m_ChangeTo;

    private Collider m_Collider;

    private Collider[] m_ChangeToColldiers;

    private WheelCollider[] m_WheelColliders;

    public enum TransformType
    {
        Original,
        Normalised
    }
}
