/// <summary>Told when an AI ambush starts.</summary>
public interface IAIAmbushListener
{
}
