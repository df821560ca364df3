using uLink;

/// <summary>
/// Is here for easier access from the Component menu in the Unity editor,
/// just inherits <see cref="NetworkView"/>.
/// </summary>
[UnityEngine.AddComponentMenu("uLink Basics/Network View")]
public sealed class uLinkNetworkView : NetworkView
{
}
