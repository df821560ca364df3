/*
 * Region state that holds only a flag for whether the region is active.
 */
using Fabric;
using UnityEngine;

public class TimelineRegionInstance : ComponentInstance {
  public bool _regionIsActive = false;
}
