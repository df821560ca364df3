using System;
using UnityEngine;

/// <summary>
/// The memory figures DebugRender shows when memoryStats is on: the managed heap, sampled once a
/// second while shown.
/// </summary>
public class DebugRenderMemory
{
    private long managedBytes;
    private float nextSample;

    public bool Update(bool show)
    {
        if (show && Time.realtimeSinceStartup >= nextSample)
        {
            managedBytes = GC.GetTotalMemory(false);
            nextSample = Time.realtimeSinceStartup + 1f;
        }
        return show;
    }

    public void OnGUI(bool show)
    {
        if (show)
        {
            GUI.Label(new Rect(10f, 10f, 300f, 20f), "Managed heap: " + (managedBytes / (1024f * 1024f)).ToString("F1") + " MB");
        }
    }
}
