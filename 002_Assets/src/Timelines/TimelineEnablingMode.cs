/*
 * DoNothing is 0, so an unset value of this type means DoNothing.
 */
using UnityEngine;

namespace Timelines
{
  public enum TimelineEnablingMode
  {
    DoNothing,
    EnableThenPlay
  }
}
