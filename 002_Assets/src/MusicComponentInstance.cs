/*
 * Per-instance music state: the active transition and its state, plus the target and currently
 * playing components.
 */
using Fabric;
using UnityEngine;

public class MusicComponentInstance : ComponentInstance {
  public MusicTransition _activeTransition;
  public MusicTransitionState _musicTransitionState;
  public FabricComponent _toComponent = null;
  public FabricComponent _currentlyPlayingComponent = null;
}
