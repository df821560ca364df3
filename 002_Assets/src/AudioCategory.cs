/// <summary>
/// Groups audio into sound effect, music and speech categories.
/// </summary>
public enum AudioCategory
{
	Sfx,
	Music,
	Speech,
}
