/*
 * Empty networked behaviour with no members of its own.
 */
using UnityEngine;
using Jboy;

public class XPAwardComponent : uLink.MonoBehaviour
{
}
