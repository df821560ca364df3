/*
 * Holds the component a switch instance has selected, which is null by default.
 */
using Fabric;
using UnityEngine;

public class SwitchComponentInstance : ComponentInstance {
  public FabricComponent _selectedComponent = null;
}
