/*
 * Extends XPAwardComponent with XPUid, an objective-definition field.
 */
using UnityEngine;
using WelreLia;

public class ItemDeliverXPAwardComponent : XPAwardComponent {
    [ObjectiveDefinitionProperty]
    public int XPUid;
}
