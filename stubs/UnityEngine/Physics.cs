// Stand-in for the engine (UnityEngine): rigid bodies, colliders, the character controller, wheels, joints and
// the physics queries. Nothing is simulated: bodies keep the values set on them, forces are not applied,
// every cast and overlap finds nothing, and the layer-collision settings are kept. A collider's bounds are its
// shape placed by its transform; a character controller's Move moves its transform (there is nothing to hit).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }

    [Flags]
    public enum CollisionFlags { None = 0, Sides = 1, Above = 2, Below = 4 }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public Vector3 angularVelocity { get; set; }
        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public bool isKinematic { get; set; }
        public bool detectCollisions { get; set; } = true;
        public float sleepVelocity { get; set; } = 0.14f;
        public float sleepAngularVelocity { get; set; } = 0.14f;
        /// <summary>
        /// This stays zero (the local origin) unless set; Unity computes it from the attached
        /// colliders until a script sets it.
        /// </summary>
        public Vector3 centerOfMass { get; set; }

        public Vector3 position { get { return transform.position; } set { transform.position = value; } }
        public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }

        /// <summary>
        /// The transform jumps at once here; Unity applies MovePosition and MoveRotation at the
        /// next physics step.
        /// </summary>
        public void MovePosition(Vector3 position) { transform.position = position; }
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }

        /// <summary>No simulation: forces are not applied.</summary>
        public void AddForce(Vector3 force) { }
        public void AddForce(Vector3 force, ForceMode mode) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position) { }
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode) { }

        /// <summary>The body's velocity plus its spin at that point (about its centre of mass).</summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint)
        {
            Vector3 com = transform.TransformPoint(centerOfMass);
            return velocity + Vector3.Cross(angularVelocity, worldPoint - com);
        }

        /// <summary>
        /// Bodies start awake, and only Sleep changes that here; Unity puts a body to sleep by
        /// itself once it slows below the sleep thresholds.
        /// </summary>
        private bool m_Sleeping;
        public bool IsSleeping() { return m_Sleeping; }
        public void WakeUp() { m_Sleeping = false; }
        public void Sleep() { m_Sleeping = true; }
    }

    public class ConstantForce : Behaviour { }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }

        /// <summary>The world box around the collider's shape (the object's position for a plain collider).</summary>
        public Bounds bounds { get { return WorldBounds(); } }

        internal virtual Bounds WorldBounds() { return new Bounds(transform.position, Vector3.zero); }

        // The world box around a local box (centre, size) under the transform.
        internal Bounds BoxBounds(Vector3 center, Vector3 size)
        {
            Vector3 c = transform.TransformPoint(center);
            Vector3 h = size * 0.5f;
            Vector3 ax = transform.TransformVector(new Vector3(h.x, 0f, 0f));
            Vector3 ay = transform.TransformVector(new Vector3(0f, h.y, 0f));
            Vector3 az = transform.TransformVector(new Vector3(0f, 0f, h.z));
            Vector3 e = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, e * 2f);
        }

        internal float MaxScale()
        {
            Vector3 s = transform.lossyScale;
            return Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
        }

        /// <summary>The point of the bounds nearest to the position (the position itself when inside).</summary>
        public Vector3 ClosestPointOnBounds(Vector3 position)
        {
            Bounds b = bounds;
            return Vector3.Min(Vector3.Max(position, b.min), b.max);
        }

        /// <summary>No physics scene: the ray hits nothing.</summary>
        public bool Raycast(Ray ray, out RaycastHit hitInfo, float distance)
        {
            hitInfo = new RaycastHit();
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Bounds WorldBounds() { return BoxBounds(center, size); }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        internal override Bounds WorldBounds() { float r = radius * MaxScale(); return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r)); }
    }

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        /// <summary>The axis the capsule lies along: 0 x, 1 y, 2 z.</summary>
        public int direction { get; set; } = 1;

        internal override Bounds WorldBounds()
        {
            float d = 2f * radius, l = Math.Max(height, d);
            Vector3 size = direction == 0 ? new Vector3(l, d, d) : direction == 2 ? new Vector3(d, d, l) : new Vector3(d, l, d);
            return BoxBounds(center, size);
        }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        internal override Bounds WorldBounds()
        {
            if (sharedMesh == null) return base.WorldBounds();
            Bounds m = sharedMesh.bounds;
            return BoxBounds(m.center, m.size);
        }
    }

    public class CharacterController : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public float stepOffset { get; set; } = 0.3f;
        public Vector3 velocity { get; private set; }
        public CollisionFlags collisionFlags { get; private set; }

        /// <summary>Nothing to stand on: never grounded.</summary>
        public bool isGrounded { get { return (collisionFlags & CollisionFlags.Below) != 0; } }

        internal override Bounds WorldBounds()
        {
            float d = 2f * radius;
            return BoxBounds(center, new Vector3(d, Math.Max(height, d), d));
        }

        /// <summary>Moves the transform by the whole motion: there is nothing to collide with.</summary>
        public CollisionFlags Move(Vector3 motion)
        {
            transform.position = transform.position + motion;
            float dt = Time.deltaTime;
            velocity = dt > 0f ? motion / dt : Vector3.zero;
            collisionFlags = CollisionFlags.None;
            return collisionFlags;
        }
    }

    public struct WheelFrictionCurve
    {
        public float extremumSlip { get; set; }
        public float extremumValue { get; set; }
        public float asymptoteSlip { get; set; }
        public float asymptoteValue { get; set; }
        public float stiffness { get; set; }
    }

    public struct JointSpring
    {
        public float spring;
        public float damper;
    }

    public struct WheelHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float force { get; set; }
        public Collider collider { get; set; }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public JointSpring suspensionSpring { get; set; }
        public WheelFrictionCurve forwardFriction { get; set; }
        public WheelFrictionCurve sidewaysFriction { get; set; }
        public float mass { get; set; } = 1f;
        public float steerAngle { get; set; }

        /// <summary>Nothing under the wheel.</summary>
        public bool isGrounded { get { return false; } }

        /// <summary>
        /// No hit is ever reported; in Unity this fills hit and returns true while the wheel
        /// touches a collider.
        /// </summary>
        public bool GetGroundHit(out WheelHit hit)
        {
            hit = new WheelHit();
            return false;
        }

        internal override Bounds WorldBounds() { float r = radius * MaxScale(); return new Bounds(transform.TransformPoint(center), Vector3.one * (2f * r)); }
    }

    public class HingeJoint : Component { }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; set; }
        /// <summary>
        /// This is always the collider's transform here; Unity gives the hit rigidbody's transform
        /// when the collider has one.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
    }

    public class Collision
    {
        public Vector3 relativeVelocity { get; set; }
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        /// <summary>
        /// These follow the collider; Unity's Collision gives the rigidbody's transform and game
        /// object when there is a rigidbody.
        /// </summary>
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
    }

    public class ControllerColliderHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    /// <summary>The physics queries. There is no physics scene, so every query finds nothing.</summary>
    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        private static readonly bool[,] s_Ignored = new bool[32, 32];

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
        {
            if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32)
                throw new ArgumentException("layer numbers must be between 0 and 31");
            lock (s_Ignored) { s_Ignored[layer1, layer2] = ignore; s_Ignored[layer2, layer1] = ignore; }
        }

        /// <summary>
        /// This is internal here, though Unity's Physics.GetIgnoreLayerCollision is public.
        /// </summary>
        internal static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 >= 32 || layer2 < 0 || layer2 >= 32) return false;
            lock (s_Ignored) return s_Ignored[layer1, layer2];
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return false; }
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }
        public static bool Raycast(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return false; }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }

        public static RaycastHit[] RaycastAll(Ray ray, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }

        public static bool Linecast(Vector3 start, Vector3 end, int layerMask = DefaultRaycastLayers) { return false; }
        public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }
        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { hitInfo = new RaycastHit(); return false; }
        public static RaycastHit[] SphereCastAll(Vector3 origin, float radius, Vector3 direction, float distance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) { return new RaycastHit[0]; }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = -1) { return new Collider[0]; }
        public static bool CheckSphere(Vector3 position, float radius, int layerMask = DefaultRaycastLayers) { return false; }
        public static bool CheckCapsule(Vector3 start, Vector3 end, float radius, int layerMask = DefaultRaycastLayers) { return false; }
    }
}
