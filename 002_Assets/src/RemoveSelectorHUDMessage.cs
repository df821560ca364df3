using UnityEngine;

/// <summary>Takes down the selector HUD that an object opened (null: any).</summary>
public class RemoveSelectorHUDMessage : Cueb
{
    public GameObject owningObject;
}
