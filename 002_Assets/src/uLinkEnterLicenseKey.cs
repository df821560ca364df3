using UnityEngine;
using uLink;

/// <summary>
/// Consider deprecated, use <c>uLink.EnterLicenseKey</c> instead.
/// </summary>
[AddComponentMenu("uLink Basics/Server License Key")]
public sealed class uLinkEnterLicenseKey : EnterLicenseKey
{
    
}
