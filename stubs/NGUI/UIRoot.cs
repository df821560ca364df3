// Stand-in for the NGUI toolkit: UIRoot, the top of a UI hierarchy. It works out the UI's height in
// pixels from its scaling style and scales itself so that height spans two world units.
using System.Collections.Generic;
using UnityEngine;

public class UIRoot : MonoBehaviour
{
    public enum Scaling
    {
        PixelPerfect,
        FixedSize,
        FixedSizeOnMobiles,
    }

    private static List<UIRoot> list = new List<UIRoot>();

    public Scaling scalingStyle = Scaling.PixelPerfect;
    public int manualHeight = 720;
    public int minimumHeight = 320;
    public int maximumHeight = 1536;

    /// <summary>The height of the screen in UI pixels.</summary>
    public int activeHeight
    {
        get
        {
            int screen = Screen.height;
            if (scalingStyle == Scaling.FixedSize || screen <= 0) return manualHeight;
            if (screen < minimumHeight) return minimumHeight;
            if (screen > maximumHeight) return maximumHeight;
            return screen;
        }
    }

    /// <summary>UI pixels per screen pixel.</summary>
    public float pixelSizeAdjustment
    {
        get
        {
            int screen = Screen.height;
            return screen > 0 ? (float)activeHeight / screen : 1f;
        }
    }

    public static float GetPixelSizeAdjustment(GameObject go)
    {
        UIRoot root = NGUITools.FindInParents<UIRoot>(go);
        return root != null ? root.pixelSizeAdjustment : 1f;
    }

    /// <summary>Sends the message to every object under every root.</summary>
    public static void Broadcast(string funcName)
    {
        UIRoot[] roots = list.ToArray();
        for (int i = 0; i < roots.Length; ++i)
        {
            UIRoot root = roots[i];
            if (root != null) root.BroadcastMessage(funcName, SendMessageOptions.DontRequireReceiver);
        }
    }

    protected virtual void Awake() { }

    protected virtual void OnEnable()
    {
        if (!list.Contains(this)) list.Add(this);
    }

    protected virtual void OnDisable()
    {
        list.Remove(this);
    }

    private void Update()
    {
        float size = 2f / activeHeight;
        Vector3 scale = transform.localScale;
        if (Mathf.Abs(scale.x - size) > float.Epsilon || Mathf.Abs(scale.y - size) > float.Epsilon || Mathf.Abs(scale.z - size) > float.Epsilon)
            transform.localScale = new Vector3(size, size, size);
    }
}
