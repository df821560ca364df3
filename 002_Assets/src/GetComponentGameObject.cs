using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Shorthand for the explicit conversions, usable as go.Safe() and comp.Safe().
/// </summary>
public static class SafeReferenceExtensions
{
    public static SafeGameObject Safe(this GameObject obj)
    {
        return (SafeGameObject)obj;
    }

    public static SafeComponent<T> Safe<T>(this T component)
        where T : Component
    {
        return (SafeComponent<T>)component;
    }
}

/// <summary>
/// Wraps a GameObject so that reads after its destruction yield null, or a NullReferenceException
/// through obj. A GameObject with a positive instance id gets a DestructionTracker component added,
/// and that component is held as the handle.
/// </summary>
public sealed class SafeGameObject
{
    readonly Object handle;

    SafeGameObject(Object go)
    {
        handle = go;
    }

    public GameObject obj
    {
        get
        {
            // Every forwarding member below goes through here, so each one throws once the
            // GameObject is destroyed.
            GameObject result = (GameObject)this;
            if (result == null) throw new NullReferenceException("GameObject has been destroyed");
            return result;
        }
    }

    public new bool activeInHierarchy
    {
        get
        {
            return obj.activeInHierarchy;
        }
    }

    public new bool activeSelf
    {
        get
        {
            return obj.activeSelf;
        }
    }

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

    public new bool isStatic
    {
        get
        {
            return obj.isStatic;
        }
        set
        {
            obj.isStatic = value;
        }
    }

    public new int layer
    {
        get
        {
            return obj.layer;
        }
        set
        {
            obj.layer = value;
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

    public new T AddComponent<T>()
        where T : Component
    {
        return obj.AddComponent<T>();
    }

    public new Component AddComponent(string type)
    {
        return obj.AddComponent(type);
    }

    [UnityEngineInternal.TypeInferenceRule(UnityEngineInternal.TypeInferenceRules.TypeReferencedByFirstArgument)]
    public new Component AddComponent(Type type)
    {
        return obj.AddComponent(type);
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

    public new bool CompareTag(string tag)
    {
        return obj.CompareTag(tag);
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

    public new void SampleAnimation(AnimationClip clip, float time)
    {
        obj.SampleAnimation(clip, time);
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

    public new void SetActive(bool value)
    {
        obj.SetActive(value);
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
        // Unwraps the other side, so a wrapper and its raw GameObject compare equal.
        if (o is SafeGameObject) o = (GameObject)(SafeGameObject)o;
        GameObject self = (GameObject)this;
        return !ReferenceEquals(self, null) && self.Equals(o);
    }

    public override int GetHashCode()
    {
        // Throws once destroyed, because it reads obj.
        return obj.GetHashCode();
    }

    public int GetInstanceID()
    {
        // The tracker's cached id survives destruction. The direct handle asks the object itself.
        var destructionTrackerHandle = handle as DestructionTracker;
        return !ReferenceEquals(destructionTrackerHandle, null) ? destructionTrackerHandle.gameObjectInstanceId : handle.GetInstanceID();
    }

    public override string ToString()
    {
        GameObject temp = (GameObject)this;
        // Destroyed objects print as an empty string rather than throwing.
        return ReferenceEquals(temp, null) ? string.Empty : temp.ToString();
    }

    /// <summary>
    /// Recursively set enabled to flag on all Components of the GameObject and all Child Renderer Components 
    /// </summary>
    /// <param name="flag"></param>
    public void SetComponentEnabledRecursively(bool flag)
    {
        GameObjectExtensions.SetComponentEnabledRecursively(obj, flag);
    }

    /// <summary>
    /// Finds a child (recursively) of the obj.transform based on the Component's gameObject name. Returns null if nothing could be found.
    /// </summary>
    /// <param name="name">The name to search for.</param>
    /// <param name="recursive">If true, the hierarchy of the obj.transform will be recursively searched, otherwise only the direct children will be considered.</param>
    /// <returns>The GameObject if found, otherwise null.</returns>
    public GameObject FindChildGameObjectByName(string name, bool recursive = true)
    {
        return GameObjectExtensions.FindChildGameObjectByName(obj, name, recursive);
    }

    /// <summary>
    /// Finds a child (recursively) of the obj.transform based on the Component's gameObject tag. Returns null if nothing could be found.
    /// </summary>
    /// <param name="tag">The tag to search for.</param>
    /// <param name="recursive">If true, the hierarchy of the obj.transform will be recursively searched, otherwise only the direct children will be considered.</param>
    /// <returns>The GameObject if found, otherwise null.</returns>
    public GameObject FindChildGameObjectByTag(string tag, bool recursive = true)
    {
        return GameObjectExtensions.FindChildGameObjectByTag(obj, tag, recursive);
    }

    /// <summary>
    /// Finds a child transform (recursively) with the specified gameObject name.
    /// </summary>
    /// <param name="name">The name to search for.</param>
    /// <param name="recursive">Should search be recursive?</param>
    /// <returns>Reference to the Transform.</returns>
    public Transform FindChildTransformByName(string name, bool recursive = true)
    {
        return GameObjectExtensions.FindChildTransformByName(obj, name, recursive);
    }

    /// <summary>
    /// Adds Transform's to a List of Transform's that match a given name.
    /// </summary>
    /// <param name="name">The name to search for. This is the Game Object's name.</param>
    /// <param name="collection">The List of Transform's to Add to. This collection is modified and is also the return parameter.</param>
    public void AddChildTransformsStartingWithToArray(string name, ref List<Transform> collection)
    {
        GameObjectExtensions.AddChildTransformsStartingWithToArray(obj, name, ref collection);
    }

    /// <summary>
    /// Finds a child transform (recursively) with the specified tag.
    /// </summary>
    /// <param name="tag">The tag to search for</param>
    /// <param name="recursive">Should search be recursive?</param>
    /// <returns>Reference to the Transform</returns>
    public Transform FindChildTransformByTag(string tag, bool recursive = true)
    {
        return GameObjectExtensions.FindChildTransformByTag(obj, tag, recursive);
    }

    /// <summary>
    /// Renderer.enabled can be set false/true, however all the Components would then have to find the Renderer Component and enable it. This will recursively enable or disable the renderers of the gameObject.
    /// </summary>
    /// <param name="state"></param>
    public void SetRenderState(bool state)
    {
        GameObjectExtensions.SetRenderState(obj, state);
    }

    /// <summary>
    /// Sets the childrens render state only if they have a certain tag
    /// </summary>
    /// <param name="tag"></param>
    /// <param name="state"></param>
    public void SetRenderStateByTag(string tag, bool state)
    {
        GameObjectExtensions.SetRenderStateByTag(obj, tag, state);
    }

    /// <summary>
    /// Gets a component only in a child gameobject, with an option for including/excluding inactive GameObjects.
    /// </summary>
    /// <typeparam name="T">Type of Component to find.</typeparam>
    /// <param name="includeInactive">Should Components on inactive GameObjects be found?</param>
    /// <returns>The found Component.</returns>
    public new T GetComponentInChildren<T>(bool includeInactive) where T : Component
    {
        return GameObjectExtensions.GetComponentInChildren<T>(obj, includeInactive);
    }

    /// <summary>
    /// Gets a component on GameObject.transform.parent or recursively on any parent.
    /// </summary>
    /// <typeparam name="T">Type of the component.</typeparam>
    /// <param name="includeInactive">Include inactive GameObjects.</param>
    /// <returns></returns>
    public T GetComponentInParents<T>(bool includeInactive = true) where T : Component
    {
        return GameObjectExtensions.GetComponentInParents<T>(obj, includeInactive);
    }

    /// <summary>
    /// Gets the component in parents or children.
    /// </summary>
    /// <typeparam name="T">The type of the component.</typeparam>
    /// <param name="includeInactive">Include inactive GameObjects.</param>
    /// <returns>The component if it's found</returns>
    public T GetComponentInParentsOrChildren<T>(bool includeInactive) where T : Component
    {
        return GameObjectExtensions.GetComponentInParentsOrChildren<T>(obj, includeInactive);
    }

    /// <summary>
    /// Returns  the components of matching type attached to all parent GameObjects, starting with GameObject.transform.parent.
    /// </summary>
    /// <typeparam name="T">Type of component to find.</typeparam>
    /// <returns>A list of all components found.</returns>
    public new T[] GetComponentsInParents<T>() where T : Component
    {
        return GameObjectExtensions.GetComponentsInParents<T>(obj);
    }

    /// <summary>
    /// Create for non-MonoBehaviour types. Retrieve a component reference from the GameObject. Or, adds the component if it is not attached.
    /// </summary>
    /// <typeparam name="T">Type of component to be inspected</typeparam>
    /// <returns>A reference to the first found component of the type specified. If not found, it will be added and then a reference to the component returned.</returns>
    public T GetOrAddComponent<T>() where T : Component
    {
        return GameObjectExtensions.GetOrAddComponent<T>(obj);
    }

    /// <summary>
    /// Determines whether the gameObject is either the parent, or recursively a child of the parent gameObject.
    /// </summary>
    /// <param name="parent">The parent</param>
    /// <returns>Returns true if this is a parent of parent</returns>
    public bool IsParentOf(GameObject parent)
    {
        return GameObjectExtensions.IsParentOf(obj, parent);
    }

    /// <summary>
    /// Determines whether the gameObject is either the child, or recursively a parent of the child gameObject.
    /// </summary>
    /// <param name="child">The child</param>
    /// <returns>Returns true if this is a child of child</returns>
    public bool IsChildOf(GameObject child)
    {
        return GameObjectExtensions.IsChildOf(obj, child);
    }

    /// <summary>
    /// Sets the layer of the gameObject it's attached to, and all children.
    /// </summary>
    /// <param name="layer">The new layer we want set to the gameObject and all children</param>
    public void SetLayerRecursive(int layer)
    {
        GameObjectExtensions.SetLayerRecursive(obj, layer);
    }

    /// <summary>
    /// Walks up the parent hierarchy and returns true if the tag is found in any of the parent gameObjects. Returns false if not found.
    /// </summary>
    /// <param name="tag">The tag to find</param>
    /// <returns>True if found, otherwise false</returns>
    public bool FindTagInParents(string tag)
    {
        return GameObjectExtensions.FindTagInParents(obj, tag);
    }

    /// <summary>
    /// Find a Parent of a Transform, by name.
    /// </summary>
    /// <param name="name">The name to search for</param>
    /// <returns>A Transform on success, otherwise null.</returns>
    public Transform FindParentTransformByName(string name)
    {
        return GameObjectExtensions.FindParentTransformByName(obj, name);
    }

    /// <summary>
    /// Instantiate a clone of a given gameObject with a prefab link.
    /// </summary>
    /// <returns>The clone.</returns>
    public GameObject InstantiateWithPrefabLink()
    {
        return UnityObjectExtensions.InstantiateWithPrefabLink<GameObject>(obj);
    }

    /// <summary>
    /// Instantiate a clone of a given gameObject with a prefab link.
    /// </summary>
    /// <param name="position">Position of the new GameObject.</param>
    /// <param name="rotation">Rotation of the new GameObject.</param>
    /// <returns>The clone.</returns>
    public GameObject InstantiateWithPrefabLink(Vector3 position, Quaternion rotation)
    {
        return UnityObjectExtensions.InstantiateWithPrefabLink<GameObject>(obj, position, rotation);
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

    /// <summary>
    /// Adds the specified type if it doesn't exist, otherwise it returns the component. This is useful for adding components to prefabs without having duplicate components.
    /// </summary>
    /// <typeparam name="T">The type of component to add.</typeparam>
    /// <returns>The component.</returns>
    public T AddMissingComponent<T>() where T : Component
    {
        return NGUITools.AddMissingComponent<T>(obj);
    }

    public static explicit operator SafeGameObject(GameObject go)
    {
        // A null or destroyed GameObject gives a null wrapper. A negative id is held directly with
        // no tracker. A positive id gets a DestructionTracker added or reused, so wrapping changes
        // the GameObject's component list.
        return go == null ? null : (go.GetInstanceID() < 0 ? new SafeGameObject(go) : new SafeGameObject(GameObjectExtensions.GetOrAddComponent<DestructionTracker>(go)));
    }

    public static implicit operator GameObject(SafeGameObject obj)
    {
        if (ReferenceEquals(obj, null))
        {
            return null;
        }

        var destructionTrackerHandle = obj.handle as DestructionTracker;
        if (!ReferenceEquals(destructionTrackerHandle, null))
        {
            // Goes through the tracker's own gameObject, so no separate GameObject reference is
            // kept that could go stale.
            return destructionTrackerHandle.destroyed ? null : destructionTrackerHandle.gameObject;
        }

        return (GameObject)obj.handle;
    }

    /// <summary>
    /// Compares the unwrapped objects with Unity equality. Two destroyed wrappers, or a destroyed
    /// one and null, are equal.
    /// </summary>
    public static bool operator !=(SafeGameObject x, SafeGameObject y)
    {
        return (GameObject)x != (GameObject)y;
    }

    public static bool operator ==(SafeGameObject x, SafeGameObject y)
    {
        return (GameObject)x == (GameObject)y;
    }

    public static implicit operator bool(SafeGameObject obj)
    {
        // False when the wrapper is null or the GameObject has been destroyed.
        return (GameObject)obj;
    }
}
