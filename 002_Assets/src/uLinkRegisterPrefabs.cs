/*
 * Lists uLink's RegisterPrefabs under the uLink Basics component menu, adding no behaviour of its
 * own.
 */
using UnityEngine;
using uLink;

[AddComponentMenu("uLink Basics/Register Prefabs")]
public class uLinkRegisterPrefabs : uLink.RegisterPrefabs
{
}
