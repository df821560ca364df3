/*
 * Adds to the XPAwardComponent base an XP id whose UidKey attribute refers to XPGameKotH.
 */
using talneria;
using UnityEngine;
using uLink;

public class CapturePointKillXPComponent : XPAwardComponent
{
	[UidKey(typeof(WelreLia.XPGameKotH))]
	public int XPUid;
}
