// Stand-in for the NGUI toolkit: UICamera, the event system of the UI cameras. There is no pointer
// input to read: the static state (current camera, touch, hovered and selected object) is kept,
// selecting an object sends it OnSelect, and a change of screen size fires onScreenResize.
using System.Collections.Generic;
using UnityEngine;

public class UICamera : MonoBehaviour
{
    public delegate void OnScreenResize();

    internal static List<UICamera> list = new List<UICamera>();

    /// <summary>Called when the screen's size changes.</summary>
    public static OnScreenResize onScreenResize;

    /// <summary>The UICamera sending the current event.</summary>
    public static UICamera current;

    /// <summary>The camera of the current event.</summary>
    public static Camera currentCamera;

    /// <summary>The touch of the current event: -1 left mouse button, -2 right, -3 middle, 0+ touches.</summary>
    public static int currentTouchID = -1;

    /// <summary>The object under the pointer.</summary>
    public static GameObject hoveredObject;

    private static GameObject mSelected;
    private static int mLastWidth;
    private static int mLastHeight;

    private Camera mCam;

    public Camera cachedCamera
    {
        get
        {
            if (mCam == null) mCam = GetComponent<Camera>();
            return mCam;
        }
    }

    /// <summary>The first UI camera's camera.</summary>
    public static Camera mainCamera
    {
        get
        {
            for (int i = 0; i < list.Count; ++i)
                if (list[i] != null && list[i].cachedCamera != null) return list[i].cachedCamera;
            return null;
        }
    }

    /// <summary>The object with the focus (an input being typed in). Changing it sends OnSelect(false) and OnSelect(true).</summary>
    public static GameObject selectedObject
    {
        get { return mSelected; }
        set
        {
            if (mSelected == value) return;
            GameObject old = mSelected;
            mSelected = value;
            if (old != null) Notify(old, "OnSelect", false);
            if (value != null && mSelected == value) Notify(value, "OnSelect", true);
        }
    }

    internal static void Notify(GameObject go, string funcName, object obj)
    {
        if (go != null && go.activeInHierarchy) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>The UI camera that sees the given layer.</summary>
    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        for (int i = 0; i < list.Count; ++i)
        {
            UICamera cam = list[i];
            Camera c = cam != null ? cam.cachedCamera : null;
            if (c != null && (c.cullingMask & mask) != 0) return cam;
        }
        return null;
    }

    /// <summary>Whether a UI collider is under the screen position. No UI colliders are hit in the stand-in.</summary>
    public static bool Raycast(Vector3 inPos, out RaycastHit hit)
    {
        hit = new RaycastHit();
        return false;
    }

    private void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
        if (list.Count == 1)
        {
            mLastWidth = Screen.width;
            mLastHeight = Screen.height;
        }
    }

    private void OnDisable()
    {
        list.Remove(this);
    }

    private void Update()
    {
        if (list.Count == 0 || list[0] != this) return;
        if (Screen.width != mLastWidth || Screen.height != mLastHeight)
        {
            mLastWidth = Screen.width;
            mLastHeight = Screen.height;
            if (onScreenResize != null) onScreenResize();
        }
    }
}
