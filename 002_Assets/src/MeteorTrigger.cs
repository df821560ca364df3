/// <summary>
/// Marker trigger that requires a MeteorTargetComponent on the same object.
/// </summary>
[global::UnityEngine.RequireComponent(typeof(global::MeteorTargetComponent))]
public class MeteorTrigger : BaseTrigger
{
}
