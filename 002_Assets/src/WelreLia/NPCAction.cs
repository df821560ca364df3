/*
 * PlayExtendedIdle takes 813826050 implicitly, one past PlayAlert's explicit value.
 */
namespace WelreLia
{
	public enum NPCAction
	{
		PlayAlert = 813826049,
		PlayExtendedIdle
	}
}
