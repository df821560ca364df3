/*
 * Declares the manager's UI camera and its list of live marker instances.
 */
using System.Collections.Generic;
using UnityEngine;

public partial class TUUILocatorHUDManager : MonoBehaviour
{
    public Camera UICamera;

    private readonly List<TUUILocatorHUDInstance> locatorHUDInstances = new List<TUUILocatorHUDInstance>();
}
