/// <summary>
/// NGUI sprite that can snap itself to pixel-perfect size whenever it changes, before the base
/// update.
/// </summary>
public class TUUISprite : UISprite
{
	[UnityEngine.HideInInspector]
	public bool bMakePixelPerfectWhenChanged;

	protected override void OnUpdate()
	{
		if (mChanged && bMakePixelPerfectWhenChanged)
		{
			MakePixelPerfect();
		}
		base.OnUpdate();
	}
}
