/// <summary>A music transition in progress.</summary>
public class MusicTransition
{
}
