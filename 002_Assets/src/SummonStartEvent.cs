/// <summary>The local player started a base recall, which completes after duration seconds.</summary>
public class SummonStartEvent : Cueb
{
	public float duration;
}
