/// <summary>
/// Damage-NPC trigger step; it adds no members to the NPC trigger.
/// </summary>
public class TutorialDamageNpcsTriggerComponent : TutorialNpcTriggerComponent
{

}
