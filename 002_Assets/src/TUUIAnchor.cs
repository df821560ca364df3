/*
 * Subclass of UIAnchor that adds no members, so it behaves as UIAnchor.
 */
using UnityEngine;

public class TUUIAnchor : UIAnchor
{
}
