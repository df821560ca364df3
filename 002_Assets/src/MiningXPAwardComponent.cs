/*
 * XPAwardComponent subclass that adds two int fields, target and XPUid.
 */
using Logging;
using uLink;
using UnityEngine;

public class MiningXPAwardComponent : XPAwardComponent
{
    public int target;
    // TL2X-PROPS[WelreLia,WelreLia.XPEnergon]
    [talneria.ObjectiveId(typeof(WelreLia.XPEnergon))]
    public int XPUid;
}
