/*
 * Holds a request to open a scene, either on a layer or under a parent transform, with flags for
 * hidden and close behaviour; TUUISceneRequest is a global alias for this type.
 */
global using TUUISceneRequest = TUUIOpenSceneAdditional;
using System;
using UnityEngine;
using Fabric;

public class TUUIOpenSceneAdditional
{
    public TUUILayer layer;
    public string sceneName;
    public bool bHidden;
    public WeakReference parent;
    public bool bClose;
    public bool bCloseImmediately;

    public TUUIOpenSceneAdditional()
    {
        layer = TUUILayer.Invalid;
        sceneName = null;
        bHidden = false;
        parent = null;
    }

    public TUUIOpenSceneAdditional(Transform parent_, string sceneName_, bool bHidden_ = false)
    {
        layer = TUUILayer.Invalid;
        sceneName = sceneName_;
        bHidden = bHidden_;
        // The parent is held weakly so the request does not keep the transform from being garbage
        // collected; a null parent stays null instead of being wrapped.
        parent = (parent_ != null ? new WeakReference(parent_) : null);
    }

    public TUUIOpenSceneAdditional(TUUILayer layer_, string sceneName_, bool bHidden_ = false)
    {
        layer = layer_;
        sceneName = sceneName_;
        bHidden = bHidden_;
        parent = null;
    }
}
