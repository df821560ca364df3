// Stand-in for the NGUI toolkit: NGUITools, the helpers for building UI hierarchies (adding
// children, finding components in parents, switching objects on and off).
using UnityEngine;

public static class NGUITools
{
    /// <summary>A new empty child of parent, on the parent's layer.</summary>
    public static GameObject AddChild(this GameObject parent)
    {
        return Attach(new GameObject(), parent);
    }

    /// <summary>A copy of prefab as a child of parent, placed at the parent's origin on the parent's layer.</summary>
    public static GameObject AddChild(this GameObject parent, GameObject prefab)
    {
        return Attach(Object.Instantiate(prefab) as GameObject, parent);
    }

    private static GameObject Attach(GameObject go, GameObject parent)
    {
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.parent = parent.transform;
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    /// <summary>A new child of parent, named after the component, carrying a T.</summary>
    public static T AddChild<T>(this GameObject parent) where T : Component
    {
        GameObject go = AddChild(parent);
        go.name = typeof(T).Name;
        return go.AddComponent<T>();
    }

    public static T AddMissingComponent<T>(this GameObject go) where T : Component
    {
        T comp = go.GetComponent<T>();
        if (comp == null) comp = go.AddComponent<T>();
        return comp;
    }

    /// <summary>The first T on the object or one of its parents.</summary>
    public static T FindInParents<T>(this GameObject go) where T : Component
    {
        if (go == null) return null;
        for (Transform t = go.transform; t != null; t = t.parent)
        {
            T comp = t.GetComponent<T>();
            if (comp != null) return comp;
        }
        return null;
    }

    public static T FindInParents<T>(Transform trans) where T : Component
    {
        return trans != null ? FindInParents<T>(trans.gameObject) : null;
    }

    /// <summary>The camera that draws the given layer: a UI camera first, then any camera.</summary>
    public static Camera FindCameraForLayer(int layer)
    {
        UICamera ui = UICamera.FindCameraForLayer(layer);
        if (ui != null) return ui.cachedCamera;
        int mask = 1 << layer;
        Object[] cams = Object.FindObjectsOfType(typeof(Camera));
        for (int i = 0; i < cams.Length; ++i)
        {
            Camera cam = cams[i] as Camera;
            if (cam != null && (cam.cullingMask & mask) != 0) return cam;
        }
        return null;
    }

    public static void SetActive(GameObject go, bool state)
    {
        if (go != null) go.SetActive(state);
    }

    public static bool GetActive(GameObject go)
    {
        return go != null && go.activeInHierarchy;
    }

    public static bool GetActive(Behaviour mb)
    {
        return mb != null && mb.enabled && mb.gameObject.activeInHierarchy;
    }

    /// <summary>Destroys the object, taking a game object out of its parent at once.</summary>
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.parent = null;
        Object.Destroy(obj);
    }

    public static void DestroyImmediate(Object obj)
    {
        if (obj != null) Object.DestroyImmediate(obj);
    }

    /// <summary>Tells the widgets under the object that their parent changed, so they find their panel again.</summary>
    public static void MarkParentAsChanged(GameObject go)
    {
        if (go == null) return;
        UIWidget[] widgets = go.GetComponentsInChildren<UIWidget>();
        for (int i = 0; i < widgets.Length; ++i)
        {
            widgets[i].panel = null;
            widgets[i].MarkAsChanged();
        }
    }
}
