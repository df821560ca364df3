/*
 * Extends XPAwardComponent with one UID-marked integer field, XPUid.
 */
using WelreLia;
using UnityEngine;

public class PickupXPAwardComponent : XPAwardComponent 
{
	[Uid]
	public int XPUid;	
}
