/// <summary>
/// uLink behaviour with no members or behaviour of its own.
/// </summary>
public class OnDeathDropItemTrigger : global::uLink.MonoBehaviour
{
}
