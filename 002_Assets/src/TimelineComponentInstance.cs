/*
 * Holds the Clcb list. GetParameter returns the first entry whose p equals the given parameter,
 * and First throws if no entry matches.
 */
using System.Linq;
using Fabric;
using UnityEngine;

public class TimelineComponentInstance : ComponentInstance {
  public Clcb[] _parametersList;
  
  public Clcb GetParameter(TimelineParameter parameter) {
    TimelineParameter p  = parameter;
    return _parametersList.First(t => t.p == p);
  }
}
