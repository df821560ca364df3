/// <summary>
/// Trigger step keyed to an ability effect id.
/// </summary>
public class TutorialEffectExpiredTrigger : TutorialTriggerComponent
{
    [DefaultIndex(typeof (WelreLia.Ability_Effects))] public int effectId;
}
