using UnityEngine;
using uLink;

/// <summary>
/// Is here for easier access from the Component menu in the Unity editor,
/// just inherits <see cref="NetworkP2P"/>.
/// </summary>
[AddComponentMenu("uLink Basics/Network P2P")]
public sealed class uLinkNetworkP2P : NetworkP2P
{
}
