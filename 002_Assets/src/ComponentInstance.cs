/*
 * The global alias lets every file in the project refer to this type as FabricInstance. The class
 * holds the state that all the instance subclasses share: parent and child links, the owning game
 * objects and transform, trigger time, volume and pitch offsets, a fade parameter, status, delay
 * and scheduling values.
 */
global using FabricInstance = ComponentInstance;
using Fabric;
using UnityEngine;

public class ComponentInstance {
  public ComponentInstance parentInstance = null;
  // the index of this instance to its parent instance
  public int indexInParentInstance;

  public ComponentInstance[] childInstances = null;

  public GameObject _parentGameObject = null;
  public GameObject _parentGameObjectForInstanceLimiting = null;

  public Transform _transform = null;

  public Fabric.UpdateContext _updateContext = new Fabric.UpdateContext();

  public float _triggerTime = 0.0F;
  public float _volumeOffset = 0.0F;
  public float _pitchOffset = 0.0F;

  public InterpolatedParameter _fadeParameter = new InterpolatedParameter(1.0F);

  public bool bypassVolumeMetering = false;

  public InitialiseParameters _initialiseParameters = null;

  public PlayerMixAudioComponent _playerMixModifiers = null;

  public ComponentStatus _componentStatus = ComponentStatus.Stopped;

  public int _delaySamples = 0;
  public double _playScheduled = 0.0;
  public double _playScheduledDelay = 0.0;
  public RTPManager _RTPManager = null;

  /// <summary>
  /// Follows parentInstance links upward until one is null and returns that instance. An instance
  /// with no parent is its own root; for a chain A to B to C where C has no parent, the result is
  /// C.
  /// </summary>
  public ComponentInstance rootInstance {
    get {
      ComponentInstance inst = this;
      while (inst.parentInstance != null) {
        inst = inst.parentInstance;
      }
      return inst;
    }
  }
}
