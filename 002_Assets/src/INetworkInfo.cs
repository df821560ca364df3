/// <summary>A component that carries network information.</summary>
public interface INetworkInfo
{
}
