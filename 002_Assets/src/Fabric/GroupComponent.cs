namespace Fabric
{
  using System;
  using UnityEngine;

  [AddComponentMenu("Fabric/Components/GroupComponent")]
  public class GroupComponent : FabricComponent
  {
    /// <summary>
    /// Hidden from the Inspector but still serialized, because the field is public.
    /// </summary>
    [HideInInspector]
    public bool _showInMixerView = true;

    private bool _solo = false;
    /// <summary>
    /// A plain wrapper with no side effects on set, so any solo behaviour has to read this value.
    /// </summary>
    public bool Solo
    {
      get
      {
        return _solo;
      }

      set
      {
        _solo = value;
      }
    }
  }
  /// <summary>
  /// Defines a specific parameter on an object to a corresponding a RTPParameter.
  /// </summary>
  [Serializable]
  public class RTPParameterToProperty
  {
    /// <summary>
    /// RTPParameter that controls the property on an object.
    /// </summary>
    [SerializeField]
    public RTPParameter _parameter;

    /// <summary>
    /// RTPProperty that is controlled by the RTPParameter.
    /// </summary>
    [SerializeField]
    public RTPProperty _property;

    /// <summary>
    /// Curve for envlope that controls a property with an RTPC (Real-Time Paramter Control)
    /// </summary>
    [SerializeField]
    public TimelineComponent.Envelope _envelope = new TimelineComponent.Envelope();

  }

  /// <summary>
  /// A property on on object that can be modified by some input.
  /// In addition to defined the property this class provides variables to define a range a property can use.
  /// </summary>
  [Serializable]
  public class RTPProperty
  { 
    /// <summary>
    /// Min and max are stored as given, and nothing here checks that min is at most max.
    /// </summary>
    public RTPProperty(int property, string name, float min, float max)
    {
      _property = property;
      _name = name;
      _min = min; 
      _max = max;
    }

    /// <summary>
    /// Leaves the defaults: an empty name and a range of 0 to 1.
    /// </summary>
    public RTPProperty()
    {
    }

    public int _property;

    public string _name = string.Empty;

    public float _min = 0;

    public float _max = 1.0F;
  }
}
