/*
 * Extension methods on GameObject that search or change a hierarchy. The downward searches call
 * GetComponentsInChildren for Transform or Renderer and scan the results, which include the object
 * itself, so a "child" finder can return the starting object. The upward searches walk
 * transform.parent until it is null. When inactive objects are wanted, GetComponentInChildren runs
 * its own recursive search, and GetComponentInParentsOrChildren falls back to it after the parent
 * walk. Nothing is cached, so each call scans again.
 */
using System.Collections.Generic;

public static class GameObjectExtensions
{
    /// <summary>
    /// Behaviour and Collider each have their own enabled property, so each is cast separately;
    /// components that are neither, Renderers among them, are skipped.
    /// </summary>
    public static void SetComponentEnabledRecursively(this UnityEngine.GameObject gameObject, bool enabled)
    {
        // Passing true includes inactive descendants and the object itself.
        var components = gameObject.GetComponentsInChildren(typeof(UnityEngine.Component), true);
        foreach (var component in components) {
            var behaviour = component as UnityEngine.Behaviour;
            if (behaviour) {
                behaviour.enabled = enabled;
            } else {
                UnityEngine.Collider collider = component as UnityEngine.Collider;
                if (collider) {
                    collider.enabled = enabled;
                }
            }
        }
    } // method SetComponentEnabledRecursively

    /// <summary>
    /// Returns the first match in the order GetComponentsInChildren yields; when names repeat, only
    /// that first one is returned.
    /// </summary>
    public static UnityEngine.GameObject FindChildGameObjectByName(this UnityEngine.GameObject gameObject, string name, bool includeInactive = true)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Transform), includeInactive);
        foreach (UnityEngine.Transform t in componentsInChildren) {
            if (t.gameObject.name == name) {
                return t.gameObject;
            }
        }
        return null;
    } // method FindChildGameObjectByName

    public static UnityEngine.GameObject FindChildGameObjectByTag(this UnityEngine.GameObject gameObject, string tag, bool includeInactive = true)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Transform), includeInactive);
        foreach (UnityEngine.Transform t in componentsInChildren) {
            if (t.gameObject.tag == tag) {
                return t.gameObject;
            }
        }
        return null;
    } // method FindChildGameObjectByTag

    public static UnityEngine.Transform FindChildTransformByName(this UnityEngine.GameObject gameObject, string name, bool includeInactive = true)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Transform), includeInactive);
        foreach (UnityEngine.Transform t in componentsInChildren) {
            if (t.gameObject.name == name) {
                return t;
            }
        }
        return null;
    } // method FindChildTransformByName

    /// <summary>
    /// Appends to the list passed in, which must already exist. Inactive objects are always
    /// included, and StartsWith(string) compares using the current culture.
    /// </summary>
    public static void AddChildTransformsStartingWithToArray(this UnityEngine.GameObject gameObject, string prefix,
        ref List<UnityEngine.Transform> transforms)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Transform), true);
        foreach (UnityEngine.Transform t in componentsInChildren) {
            if (t.gameObject.name.StartsWith(prefix)) {
                transforms.Add(t);
            }
        }
    } // method AddChildTransformsStartingWithToArray

    public static UnityEngine.Transform FindChildTransformByTag(this UnityEngine.GameObject gameObject, string tag,
        bool includeInactive = true)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Transform), includeInactive);
        foreach (UnityEngine.Transform t in componentsInChildren) {
            if (t.gameObject.tag == tag) {
                return t;
            }
        }
        return null;
    } // method FindChildTransformByTag

    public static void SetRenderState(this UnityEngine.GameObject gameObject, bool enabled)
    {
        // true includes renderers on inactive objects, so hidden parts of the hierarchy are
        // switched as well.
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer), true);
        foreach (UnityEngine.Renderer r in componentsInChildren) {
            r.enabled = enabled;
        }
    } // method SetRenderState

    public static void SetRenderStateByTag(this UnityEngine.GameObject gameObject, string tag, bool enabled)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer), true);
        foreach (UnityEngine.Renderer r in componentsInChildren) {
            // r.tag is the tag of the renderer's GameObject.
            if (r.tag == tag) {
                r.enabled = enabled;
            }
        }
    } // method SetRenderStateByTag

    /// <summary>
    /// With includeInactive it checks the object itself, then recurses depth-first through each
    /// child in order and stops at the first hit; iterating a transform does not skip inactive
    /// children. Otherwise it defers to Unity's built-in search, which skips inactive objects.
    /// </summary>
    public static T GetComponentInChildren<T>(this UnityEngine.GameObject gameObject, bool includeInactive) where T: UnityEngine.Component
    {
        if (includeInactive) {
            T t = gameObject.GetComponent<T>();
            if (t == null) {
                foreach (UnityEngine.Transform transform in gameObject.transform) {
                    t = GetComponentInChildren<T>(transform.gameObject, includeInactive);
                    if (t != null) {
                        break;
                    }
                }
            }
            return t;
        }
        return gameObject.GetComponentInChildren<T>();
    } // method GetComponentInChildren

    public static T GetComponentInParents<T>(this UnityEngine.GameObject gameObject, bool includeSelf = true)
        where T: UnityEngine.Component
    {
        UnityEngine.Transform transform = gameObject.transform;
        while (transform != null) {
            // includeSelf false skips only the starting transform; every ancestor is still
            // checked.
            if (includeSelf || !(transform == gameObject.transform)) {
                T component = transform.GetComponent<T>();
                if (component != null) {
                    return component;
                }
            }
            transform = transform.parent;
        }
        // For a Component type T this is null.
        return default(T);
    } // method GetComponentInParents

    public static T GetComponentInParentsOrChildren<T>(this UnityEngine.GameObject gameObject, bool includeInactive = false)
        where T: UnityEngine.Component
    {
        T t = GetComponentInParents<T>(gameObject, true);
        // Unity's bool conversion also treats a destroyed component as missing.
        if (!t) {
            t = GetComponentInChildren<T>(gameObject, includeInactive);
        }
        return t;
    } // method GetComponentInParentsOrChildren

    /// <summary>
    /// Collects every matching component on each level, starting with the object itself and moving
    /// outward, nearest first.
    /// </summary>
    public static T[] GetComponentsInParents<T>(this UnityEngine.GameObject gameObject) where T: UnityEngine.Component
    {
        List<T> list = new List<T>();
        UnityEngine.Transform transform = gameObject.transform;
        while (transform != null) {
            list.AddRange(transform.GetComponents<T>());
            transform = transform.parent;
        }
        return list.ToArray();
    } // method GetComponentsInParents

    public static T GetOrAddComponent<T>(this UnityEngine.GameObject gameObject) where T: UnityEngine.Component
    {
        T t = gameObject.GetComponent<T>();
        if (t == null) {
            t = gameObject.AddComponent<T>();
        }
        return t;
    } // method GetOrAddComponent

    /// <summary>
    /// Walks up from child; it also returns true when both arguments are the same object.
    /// </summary>
    public static bool IsParentOf(this UnityEngine.GameObject parent, UnityEngine.GameObject child)
    {
        UnityEngine.Transform transform = parent.transform;
        for (UnityEngine.Transform transform2 = child.transform; transform2 != null; transform2 = transform2.parent) {
            if (transform2 == transform) {
                return true;
            }
        }
        return false;
    } // method IsParentOf

    /// <summary>
    /// The same walk as IsParentOf with the roles named the other way round, and it is likewise
    /// true for the object itself.
    /// </summary>
    public static bool IsChildOf(this UnityEngine.GameObject child, UnityEngine.GameObject parent)
    {
        UnityEngine.Transform transform = parent.transform;
        for (UnityEngine.Transform transform2 = child.transform; transform2 != null; transform2 = transform2.parent) {
            if (transform2 == transform) {
                return true;
            }
        }
        return false;
    } // method IsChildOf

    /// <summary>
    /// Sets the layer depth-first on every descendant, including inactive ones.
    /// </summary>
    public static void SetLayerRecursive(this UnityEngine.GameObject gameObject, int layer)
    {
        gameObject.layer = layer;
        for (int i = 0; i < gameObject.transform.childCount; i++) {
            gameObject.transform.GetChild(i).gameObject.SetLayerRecursive(layer);
        }
    } // method SetLayerRecursive

    /// <summary>
    /// Only objects that carry a Renderer change layer; an object with several renderers is simply
    /// set more than once.
    /// </summary>
    public static void SetLayerRecursivelyOnAllRenderers(this UnityEngine.GameObject gameObject, int layer)
    {
        var componentsInChildren = gameObject.GetComponentsInChildren(typeof(UnityEngine.Renderer), true);
        for (int i = 0; i < componentsInChildren.Length; i++) {
            UnityEngine.Component renderer = componentsInChildren[i];
            renderer.gameObject.layer = layer;
        }
    } // method SetLayerRecursivelyOnAllRenderers

    /// <summary>
    /// The starting object's own tag is checked first.
    /// </summary>
    public static bool FindTagInParents(this UnityEngine.GameObject gameObject, string tag)
    {
        UnityEngine.Transform transform = gameObject.transform;
        while (transform != null) {
            if (transform.tag == tag) {
                return true;
            }
            transform = transform.parent;
        }
        return false;
    } // method FindTagInParents

    /// <summary>
    /// The starting object's own name counts as a match.
    /// </summary>
    public static UnityEngine.Transform FindParentTransformByName(this UnityEngine.GameObject gameObject, string name)
    {
        var transform = gameObject.transform;
        while (transform != null) {
            if (transform.name == name) {
                return transform;
            }
            transform = transform.parent;
        }
        return null;
    } // method FindParentTransformByName
} // class GameObjectExtensions
