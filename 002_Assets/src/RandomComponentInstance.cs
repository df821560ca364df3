/*
 * Holds the selected and the deferred selected child indexes, both starting at -1.
 */
using Fabric;
using UnityEngine;

public class RandomComponentInstance : ComponentInstance {
  public int _selectedComponent = -1;
  public int _defferedSelectedComponent = -1;
}
