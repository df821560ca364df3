/*
 * Context trigger that never allows interaction: CanInteract always returns false with a
 * work-in-progress message, and Start skips the base setup.
 */
using UnityEngine;

public class PhotonCannonTrigger : ContextTrigger
{
  public override void Start() { }

  public override bool CanInteract(GameObject activator, out LocalizedString namedArguments)
  {
    namedArguments = LocalizedString.New("Photon Cannon is WIP!", new object[0]);
    return false;
  }

  public override void Interact(GameObject activator)
  {
    if (!this.CanInteract(activator))
      return;
    this.CanInteract(activator);
  }
}
