using UnityEngine;
using uLink;

/// <summary>
/// Is here for easier access from the Component menu in the Unity editor.
/// Sorry should not have used the term "Example" in the name...
/// </summary>
[AddComponentMenu("uLink Basics/Server Authentication")]
public sealed class uLinkServerAuthentication : ServerAuthentication
{
}
