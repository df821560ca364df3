// Stand-in for the engine (UnityEngine): the engine's shortcut properties on GameObject and Component (renderer,
// rigidbody, collider, ...), each the object's first component of that kind or null.
namespace UnityEngine
{
    public sealed partial class GameObject
    {
        public Animation animation { get { return GetComponent<Animation>(); } }
        public AudioSource audio { get { return GetComponent<AudioSource>(); } }
        public Camera camera { get { return GetComponent<Camera>(); } }
        public Collider collider { get { return GetComponent<Collider>(); } }
        public ConstantForce constantForce { get { return GetComponent<ConstantForce>(); } }
        public GUIText guiText { get { return GetComponent<GUIText>(); } }
        public GUITexture guiTexture { get { return GetComponent<GUITexture>(); } }
        public HingeJoint hingeJoint { get { return GetComponent<HingeJoint>(); } }
        public Light light { get { return GetComponent<Light>(); } }
        public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
        public ParticleEmitter particleEmitter { get { return GetComponent<ParticleEmitter>(); } }
        public ParticleSystem particleSystem { get { return GetComponent<ParticleSystem>(); } }
        public Renderer renderer { get { return GetComponent<Renderer>(); } }
        public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
    }

    public partial class Component
    {
        public Animation animation { get { return gameObject.animation; } }
        public AudioSource audio { get { return gameObject.audio; } }
        public Camera camera { get { return gameObject.camera; } }
        public Collider collider { get { return gameObject.collider; } }
        public ConstantForce constantForce { get { return gameObject.constantForce; } }
        public GUIText guiText { get { return gameObject.guiText; } }
        public GUITexture guiTexture { get { return gameObject.guiTexture; } }
        public HingeJoint hingeJoint { get { return gameObject.hingeJoint; } }
        public Light light { get { return gameObject.light; } }
        public NetworkView networkView { get { return gameObject.networkView; } }
        public ParticleEmitter particleEmitter { get { return gameObject.particleEmitter; } }
        public ParticleSystem particleSystem { get { return gameObject.particleSystem; } }
        public Renderer renderer { get { return gameObject.renderer; } }
        public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
    }
}
