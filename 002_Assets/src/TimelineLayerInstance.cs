/*
 * Layer state with an active flag. GetParameter searches the parent's list, so parentInstance must
 * be a TimelineComponentInstance or the cast throws.
 */
using System.Linq;
using Fabric;
using UnityEngine;

public class TimelineLayerInstance : ComponentInstance {
  public Clcb GetParameter(TimelineParameter parameter) {
    TimelineParameter p = parameter;
    return ((TimelineComponentInstance)parentInstance)._parametersList.First(t => t.p == p);
  }

  public bool _layerIsActive = false;
}
