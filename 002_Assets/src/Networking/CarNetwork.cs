namespace Networking
{
/// <summary>Network base of the car commands' cars.</summary>
public abstract class CarNetwork : uLink.MonoBehaviour
{
}
}
