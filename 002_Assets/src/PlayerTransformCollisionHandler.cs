/*
 * Keeps this component's transform pinned to a parent GameObject's pose and records the colliders
 * its rigidbody touches. Setup stores the parent and a capsule flag, and UpdatePositionAndRotation
 * then runs from OnEnable, OnDisable, Update (twice), FixedUpdate and LateUpdate, so the transform
 * follows the parent in each phase. The rigidbody is kept awake, made kinematic while it is
 * repositioned in FixedUpdate, then made non-kinematic and given a tiny upward force.
 * HandleCollision stores each non-trigger collider once, together with its nearest contact point.
 * Both lists and the fixed-step count reset in OnEnable.
 */
using System;
using System.Collections.Generic;
using Logging;
using UnityEngine;

public class PlayerTransformCollisionHandler : MonoBehaviour
{
    void Start()
    {
    }

    /// <summary>
    /// Until this sets m_Parent, UpdatePositionAndRotation leaves the transform untouched, so the
    /// component does nothing useful before Setup.
    /// </summary>
    public void Setup(bool capsule, GameObject parent)
    {
        m_Capsule = capsule;
        m_Parent = parent;
        UpdatePositionAndRotation();
    }

    void UpdatePositionAndRotation()
    {
        if (m_Parent)
        {
            // Make needing this handler pointless by attaching this component directly
            // to the player GameObject. But we can't do that because we need to attach
            // this component to the child camera GameObject, to be able disable it, without
            // disabling the whole player. (Disabling the player, will disable the player weapon camera
            // and disable all the client/proxy components.)
            //
            // This makes this handler a cheap proxy for player position/rotation.
            transform.localPosition = Vector3.zero;
            // Local rotation and scale are reset before the world pose is written, so only the
            // parent's pose is applied, at unit scale.
            transform.localRotation = Quaternion.identity;
            transform.localScale = Vector3.one;
            transform.position = m_Parent.transform.position;
            if (m_Capsule)
            {
                // Don't bother applying pitch and roll (will cause the capsule to spin rapidly). 
                Vector3 euler = m_Parent.transform.rotation.eulerAngles;
                // Example: parent euler (10, 90, 5) becomes (0, 90, 0), so only yaw is copied.
                if (euler.x != 0 || euler.z != 0)
                {
                    euler.x = 0;
                    euler.z = 0;
                }
                transform.rotation = Quaternion.Euler(euler);
            }
            else
            {
                transform.rotation = m_Parent.transform.rotation;
            }
        }
    }

    public bool m_DebugInfo = false;

    /// <summary>
    /// Colliders touched since the last OnEnable, each stored at most once; m_CollisionPoint holds
    /// the matching contact point at the same index.
    /// </summary>
    public List<Collider> m_Colliders = new List<Collider>();
    public List<Vector3> m_CollisionPoint = new List<Vector3>();
    /// <summary>
    /// Counts FixedUpdate calls since the last OnEnable and is read through GetFixedUpdatesDone.
    /// </summary>
    private int m_FixedUpdateCount = 0;
    private bool m_Capsule = false;
    private GameObject m_Parent = null;

    void OnEnable()
    {
        if (m_DebugInfo)
        {
            Logger.Info(GameLog.PLAYER, "PlayerTransformCollisionHandler OnEnable called on: " + gameObject);
        }

        m_Colliders.Clear();
        m_CollisionPoint.Clear();

        // Zero sleep thresholds stop the body from dropping to sleep on low velocity, and it is
        // woken if it is already asleep.
        if (gameObject.rigidbody != null)
        {
            gameObject.rigidbody.isKinematic = true;

            gameObject.rigidbody.sleepVelocity = 0;
            gameObject.rigidbody.sleepAngularVelocity = 0;

            if (gameObject.rigidbody.IsSleeping())
            {
                gameObject.rigidbody.WakeUp();
            }
        }

        m_FixedUpdateCount = 0;

        UpdatePositionAndRotation();
    }

    void OnDisable()
    {
        UpdatePositionAndRotation();
    }

    void Update()
    {
        UpdatePositionAndRotation();

        if (gameObject.rigidbody != null)
        {
            if (gameObject.rigidbody.IsSleeping())
            {
                if (m_DebugInfo)
                {
                    Logger.Info(GameLog.PLAYER, "PlayerTransformCollisionHandler Update waking rigidbody");
                }

                gameObject.rigidbody.WakeUp();
            }
        }

        // Stop sleeping.
        if (gameObject.rigidbody != null)
        {
            gameObject.rigidbody.AddForce(Vector3.zero, ForceMode.Force);
        }

        if (m_DebugInfo)
        {
            var box = gameObject.collider.bounds;
            DebugRender.DrawMarker3D(box.center, 1.0f, Color.red);
            DebugRender.DrawBoundingBox(gameObject.collider.bounds, gameObject.collider.bounds.center, transform.rotation, Color.cyan, 30f);
        }

        UpdatePositionAndRotation();
    }

    void FixedUpdate()
    {
        // Stop the lurching bug, we will later call physics simulate on the rigidbody manually, to apply force.
        if (gameObject.rigidbody != null)
        {
            // The body is kinematic while the transform is moved, then made non-kinematic again
            // below.
            gameObject.rigidbody.isKinematic = true;
        }

        UpdatePositionAndRotation();

        if (gameObject.rigidbody != null)
        {
            gameObject.rigidbody.isKinematic = false;

            if (gameObject.rigidbody.IsSleeping())
            {
                if (m_DebugInfo)
                {
                    Logger.Info(GameLog.PLAYER, "PlayerTransformCollisionHandler FixedUpdate waking rigidbody");
                }

                gameObject.rigidbody.WakeUp();
            }
        }

        // Force physics simulation.
        if (gameObject.rigidbody != null)
        {
            gameObject.rigidbody.isKinematic = false;

            // A force of 0.001 upward each fixed step keeps the non-kinematic body active in the
            // physics step.
            gameObject.rigidbody.AddForce(Vector3.up * 0.001f, ForceMode.Force);
        }

        m_FixedUpdateCount++;
    }

    void LateUpdate()
    {
        UpdatePositionAndRotation();
    }

    private void HandleCollision(Collision collision)
    {
        // Triggers and already recorded colliders are skipped, so the repeated OnCollisionStay
        // calls for an ongoing contact add nothing new.
        if (!collision.collider.isTrigger && !m_Colliders.Contains(collision.collider))
        {
            m_Colliders.Add(collision.collider);

            // Get closest contact point to player collider bounding sphere.
            float closestSquareDistance = System.Single.MaxValue;
            int collisionPointIndex = 0;

            // Picks the contact nearest the centre of this object's collider bounds; for example,
            // contacts at distances 2.0 and 0.5 give index 1.
            for (int i = 0; i < collision.contacts.Length; i++)
            {
                float squareDistance = (collision.contacts[i].point - gameObject.collider.bounds.center).magnitude;

                if (squareDistance < closestSquareDistance)
                {
                    closestSquareDistance = squareDistance;
                    collisionPointIndex = i;
                }
            }

            m_CollisionPoint.Add(collision.contacts[collisionPointIndex].point);

            if (m_DebugInfo)
            {
                Logger.Info(GameLog.PLAYER, "PlayerTransformCollisionHandler HandleCollision adding: " + collision.collider +
                    " point: " + collision.contacts[collisionPointIndex].point +
                    " gameObject.collider.bounds.center: " + gameObject.collider.bounds.center);
            }
        }
    }

    void OnCollisionEnter(Collision collision)
    {
        HandleCollision(collision);
    }

    void OnCollisionStay(Collision collision)
    {
        HandleCollision(collision);
    }
    
    /// <summary>
    /// Number of FixedUpdate calls since the last OnEnable.
    /// </summary>
    public int GetFixedUpdatesDone()
    {
        return m_FixedUpdateCount;
    }
}
