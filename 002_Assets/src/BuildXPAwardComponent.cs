/*
 * Holds one integer id marked with the UidKey attribute and has no behaviour.
 */
using talneria;
using UnityEngine;

public class BuildXPAwardComponent : MonoBehaviour
{
	[UidKey]
	public int xpUid;
}
