/// <summary>A player proxy was added.</summary>
public class ProxyAdded : Cueb
{
}
