/*
 * Resets its game object's hide flags every frame, in the editor as well, so the helper object
 * stays visible in the hierarchy.
 */
using UnityEngine;
using uLink;

[AddComponentMenu(""), ExecuteInEditMode]
public sealed class uLinkInternalHelper : InternalHelper
{
    void Update()
    {
        this.gameObject.hideFlags = HideFlags.None;
    }
}
