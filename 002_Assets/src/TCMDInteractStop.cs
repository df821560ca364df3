/// <summary>An interaction over time stopped.</summary>
public class TCMDInteractStop : Cueb
{
}
