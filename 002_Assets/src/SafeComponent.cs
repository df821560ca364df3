/*
 * Wraps a Unity component so that code holding it can tell when the component has been destroyed
 * or removed. When the component's instance id is not negative, the wrapper holds the
 * DestructionTracker on the component's GameObject and the component's id. Converting back finds
 * the component by looking up components of TComponent on that GameObject and matching the id.
 * When the id is negative, the component itself is held. Converting back yields null once the
 * component is gone, and obj then throws. Equality and hashing use the id saved when the wrapper
 * was created, so they still work after destruction.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public sealed class SafeComponent<TComponent> where TComponent : Component
{
    /// <summary>
    /// Holds either the component or a DestructionTracker. It is not readonly because converting
    /// back clears it once the component can no longer be found.
    /// </summary>
    Object handle;
    /// <summary>
    /// Read from the component when the wrapper is built, so GetInstanceID, Equals and GetHashCode
    /// still answer after the component is destroyed.
    /// </summary>
    readonly int componentInstanceId;

    SafeComponent(Object component, int instanceId)
    {
        handle = component;
        componentInstanceId = instanceId;
    }

    /// <summary>
    /// Checked access to the component. It runs the implicit conversion and throws
    /// NullReferenceException when that yields null.
    /// </summary>
    public TComponent obj
    {
        get
        {
            var result = (TComponent)this;
            if (result == null) throw new NullReferenceException("Component has been destroyed");
            return result;
        }
    }

    /// <summary>
    /// Like every forwarding member below, this goes through obj, so once the component is gone it
    /// throws instead of reaching a dead object.
    /// </summary>
    public new Animation animation
    {
        get
        {
            return obj.animation;
        }
    }

    public new AudioSource audio
    {
        get
        {
            return obj.audio;
        }
    }

    public new Camera camera
    {
        get
        {
            return obj.camera;
        }
    }

    public new Collider collider
    {
        get
        {
            return obj.collider;
        }
    }

    public new ConstantForce constantForce
    {
        get
        {
            return obj.constantForce;
        }
    }

    public new GameObject gameObject
    {
        get
        {
            return obj.gameObject;
        }
    }

    public new GUIText guiText
    {
        get
        {
            return obj.guiText;
        }
    }

    public new GUITexture guiTexture
    {
        get
        {
            return obj.guiTexture;
        }
    }

    public new HingeJoint hingeJoint
    {
        get
        {
            return obj.hingeJoint;
        }
    }

    public new Light light
    {
        get
        {
            return obj.light;
        }
    }

    public new NetworkView networkView
    {
        get
        {
            return obj.networkView;
        }
    }

    public new ParticleEmitter particleEmitter
    {
        get
        {
            return obj.particleEmitter;
        }
    }

    public new ParticleSystem particleSystem
    {
        get
        {
            return obj.particleSystem;
        }
    }

    public new Renderer renderer
    {
        get
        {
            return obj.renderer;
        }
    }

    public new Rigidbody rigidbody
    {
        get
        {
            return obj.rigidbody;
        }
    }

    public new string tag
    {
        get
        {
            return obj.tag;
        }
        set
        {
            obj.tag = value;
        }
    }

    public new Transform transform
    {
        get
        {
            return obj.transform;
        }
    }

    public new void BroadcastMessage(string methodName)
    {
        obj.BroadcastMessage(methodName);
    }

    public new void BroadcastMessage(string methodName, object parameter)
    {
        obj.BroadcastMessage(methodName, parameter);
    }

    public new void BroadcastMessage(string methodName, SendMessageOptions options)
    {
        obj.BroadcastMessage(methodName, options);
    }

    public new void BroadcastMessage(string methodName, object parameter, SendMessageOptions options)
    {
        obj.BroadcastMessage(methodName, parameter, options);
    }

    public new bool CompareTag(string name)
    {
        return obj.CompareTag(name);
    }

    public new T GetComponent<T>()
        where T : Component
    {
        return obj.GetComponent<T>();
    }

    public new Component GetComponent(string type)
    {
        return obj.GetComponent(type);
    }

    [UnityEngineInternal.TypeInferenceRule(UnityEngineInternal.TypeInferenceRules.TypeReferencedByFirstArgument)]
    public new Component GetComponent(Type type)
    {
        return obj.GetComponent(type);
    }

    public new T GetComponentInChildren<T>()
        where T : Component
    {
        return obj.GetComponentInChildren<T>();
    }

    [UnityEngineInternal.TypeInferenceRule(UnityEngineInternal.TypeInferenceRules.TypeReferencedByFirstArgument)]
    public new Component GetComponentInChildren(Type type)
    {
        return obj.GetComponentInChildren(type);
    }

    public new T[] GetComponents<T>()
        where T : Component
    {
        return obj.GetComponents<T>();
    }

    public new Component[] GetComponents(Type type)
    {
        return obj.GetComponents(type);
    }

    public new T[] GetComponentsInChildren<T>()
        where T : Component
    {
        return obj.GetComponentsInChildren<T>();
    }

    public new T[] GetComponentsInChildren<T>(bool includeInactive)
        where T : Component
    {
        return obj.GetComponentsInChildren<T>(includeInactive);
    }

    public new Component[] GetComponentsInChildren(Type type)
    {
        return obj.GetComponentsInChildren(type);
    }

    public new Component[] GetComponentsInChildren(Type type, bool includeInactive)
    {
        return obj.GetComponentsInChildren(type, includeInactive);
    }

    public new void SendMessage(string methodName)
    {
        obj.SendMessage(methodName);
    }

    public new void SendMessage(string methodName, object parameter)
    {
        obj.SendMessage(methodName, parameter);
    }

    public new void SendMessage(string methodName, SendMessageOptions options)
    {
        obj.SendMessage(methodName, options);
    }

    public new void SendMessage(string methodName, object parameter, SendMessageOptions options)
    {
        obj.SendMessage(methodName, parameter, options);
    }

    public new void SendMessageUpwards(string methodName)
    {
        obj.SendMessageUpwards(methodName);
    }

    public new void SendMessageUpwards(string methodName, object parameter)
    {
        obj.SendMessageUpwards(methodName, parameter);
    }

    public new void SendMessageUpwards(string methodName, SendMessageOptions options)
    {
        obj.SendMessageUpwards(methodName, options);
    }

    public new void SendMessageUpwards(string methodName, object parameter, SendMessageOptions options)
    {
        obj.SendMessageUpwards(methodName, parameter, options);
    }

    public new HideFlags hideFlags
    {
        get
        {
            return obj.hideFlags;
        }
        set
        {
            obj.hideFlags = value;
        }
    }

    public new string name
    {
        get
        {
            return obj.name;
        }
        set
        {
            obj.name = value;
        }
    }

    public override bool Equals(object o)
    {
        // Two wrappers are equal when their saved ids match, whether or not the component is still
        // alive. Any other object is compared with the component the wrapper resolves to.
        return o is SafeComponent<TComponent> ? componentInstanceId == ((SafeComponent<TComponent>)o).componentInstanceId : ((TComponent)this).Equals(o);
    }

    public override int GetHashCode()
    {
        // Hashes the saved id, which matches the wrapper-to-wrapper rule in Equals.
        return componentInstanceId.GetHashCode();
    }

    public int GetInstanceID()
    {
        // Returns the saved id, not a live lookup, so this works after destruction.
        return componentInstanceId;
    }

    public override string ToString()
    {
        // Returns an empty string once the component cannot be resolved, instead of throwing the
        // way obj would.
        var t = (TComponent)this;
        return ReferenceEquals(t, null) ? string.Empty : t.ToString();
    }

    /// <summary>
    /// Gets a component only if it exists in a child gameobject.
    /// </summary>
    /// <typeparam name="T">Type of the component.</typeparam>
    /// <param name="includeInactive">Include inactive GameObjects.</param>
    /// <returns>The first found component of the specified type. If none is found, returns null.</returns>
    public new T GetComponentInChildren<T>(bool includeInactive) where T : Component
    {
        // Passes the resolved component on to ComponentUtil, so this throws through obj if the
        // component is gone. The other ComponentUtil members below do the same.
        return ComponentUtil.GetComponentInChildren<T>(obj, includeInactive);
    }

    /// <summary>
    /// Gets a component on GameObject.transform.parent or recursively on any parent.
    /// </summary>
    /// <typeparam name="T">Type of the component.</typeparam>
    /// <returns></returns>
    public new T GetComponentInParents<T>() where T : Component
    {
        return ComponentUtil.GetComponentInParents<T>(obj);
    }

    /// <summary>
    /// Returns  the components of matching type attached to all parent GameObjects, starting with GameObject.transform.parent.
    /// </summary>
    /// <typeparam name="T">Type of component to find.</typeparam>
    /// <returns>A list of all components found.</returns>
    public new T[] GetComponentsInParents<T>() where T : Component
    {
        return ComponentUtil.GetComponentsInParents<T>(obj);
    }

    /// <summary>
    /// Create for non-MonoBehavior types. Retrieve a component reference from the GameObject.
    /// Or, adds the component if it is not attached. So while this is a get, it can also imply an "add if not found" as well as "get"
    /// </summary>
    /// <typeparam name="T">Type of component to be inspected</typeparam>
    /// <returns>A reference to the first found component of the type specified. If not found, it will be added and then a reference to the component returned.</returns>
    public new T GetOrAddComponent<T>() where T : Component
    {
        return ComponentUtil.GetOrAddComponent<T>(obj);
    }

    /// <summary>
    /// Instantiate a clone of this gameObject with a prefab link.
    /// </summary>
    /// <returns>The clone.</returns>
    public TComponent InstantiateWithPrefabLink()
    {
        return UnityObjectExtensions.InstantiateWithPrefabLink<TComponent>(obj);
    }

    /// <summary>
    /// Instantiate a clone of this gameObject with a prefab link.
    /// </summary>
    /// <param name="position">Position of the new GameObject.</param>
    /// <param name="rotation">Rotation of the new GameObject.</param>
    /// <returns>The clone.</returns>
    public TComponent InstantiateWithPrefabLink(Vector3 position, Quaternion rotation)
    {
        return UnityObjectExtensions.InstantiateWithPrefabLink<TComponent>(obj, position, rotation);
    }

    /// <summary>
    /// The NetworkP2P attached to this Component's GameObject
    /// </summary>
    /// <returns>NetworkP2P</returns>
    public uLink.NetworkP2P uLinkNetworkP2P()
    {
        return uLinkExtensions.uLinkNetworkP2P(obj);
    }

    /// <summary>
    /// The NetworkView attached to this Component's GameObject
    /// </summary>
    /// <returns>NetworkView</returns>
    public new uLink.NetworkView uLinkNetworkView()
    {
        return uLinkExtensions.uLinkNetworkView(obj);
    }

    public static explicit operator SafeComponent<TComponent>(TComponent component)
    {
        // A null component gives a null wrapper. The id always comes from the component itself,
        // never from the tracker. For example, a component with id 1234 gets its GameObject's
        // DestructionTracker as the handle and keeps 1234, while one with id -5 is held directly
        // with -5.
        return component == null ? null : (component.GetInstanceID() < 0 ? new SafeComponent<TComponent>(component, component.GetInstanceID()) : new SafeComponent<TComponent>(ComponentUtil.GetOrAddComponent<DestructionTracker>(component), component.GetInstanceID()));
    }

    public static implicit operator TComponent(SafeComponent<TComponent> obj)
    {
        if (ReferenceEquals(obj, null))
        {
            return null;
        }

        var destructionTrackerHandle = obj.handle as DestructionTracker;
        if (!ReferenceEquals(destructionTrackerHandle, null))
        {
            // Once the tracker reports destruction, the GameObject is gone, so the component is
            // too.
            if (destructionTrackerHandle.destroyed)
                return null;

            // Fast path for the common case where the wrapped component is the first TComponent on
            // the GameObject.
            var comp = destructionTrackerHandle.GetComponent<TComponent>();
            if (!ReferenceEquals(comp, null))
            {
                if (comp.GetInstanceID() == obj.componentInstanceId)
                {
                    return comp;
                }

                // A GameObject can carry several components of TComponent, so every one is scanned
                // for the saved id. With two colliders whose ids are 10 and 12 and a wrapper for
                // 12, GetComponent returns 10 and this loop finds 12.
                var comps = destructionTrackerHandle.GetComponents<TComponent>();
                for (int i = 0, l = comps.Length; i < l; ++i)
                {
                    comp = comps[i];
                    if (!ReferenceEquals(comp, null) && comp.GetInstanceID() == obj.componentInstanceId)
                        return comp;
                }
            }
            // Reached when no TComponent with the saved id is left on a live GameObject, including
            // when there is no TComponent at all. Clearing the handle sends later conversions to
            // the direct cast below, which then gives null without searching again.
            obj.handle = null;

            return null;
        }

        // Direct path for a handle set to the component itself, or cleared above. The stored
        // reference is cast and returned as it is.
        return (TComponent)obj.handle;
    }

    public static bool operator !=(SafeComponent<TComponent> x, SafeComponent<TComponent> y)
    {
        // Two wrappers are compared by saved id. If either side is a null reference, both sides
        // are converted and the components are compared. A null wrapper therefore equals a wrapper
        // whose component can no longer be resolved, since both convert to null.
        return !ReferenceEquals(x, null) && !ReferenceEquals(y, null)
             ? x.componentInstanceId != y.componentInstanceId
             : (TComponent)x != (TComponent)y;
    }

    public static bool operator ==(SafeComponent<TComponent> x, SafeComponent<TComponent> y)
    {
        return !ReferenceEquals(x, null) && !ReferenceEquals(y, null)
             ? x.componentInstanceId == y.componentInstanceId
             : (TComponent)x == (TComponent)y;
    }

    public static implicit operator bool(SafeComponent<TComponent> obj)
    {
        // The cast to UnityEngine.Object brings in Unity's bool conversion, which is false for
        // null and for destroyed objects.
        return (Object)(TComponent)obj;
    }
}
