/*
 * Tracks the playing component and its current and previous index, along with stop-once and
 * advance-event flags.
 */
using Fabric;
using UnityEngine;

public class SequenceComponentInstance : ComponentInstance {

  public FabricComponent _currentlyPlayingComponent = null;

  public int _playingComponentIndex;
  public int _prevPlayingComponentIndex;

  public bool _onlyStopOnce = false;

  public bool _advanceEventTriggered = false;
}
