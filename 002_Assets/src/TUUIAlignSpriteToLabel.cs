/*
 * Keeps a sprite just right of a label's printed text. Work is redone only when the label text
 * changes, and the sprite's x becomes the label x plus the printed width plus 35.
 */
using UnityEngine;

public class TUUIAlignSpriteToLabel : MonoBehaviour
{
	public UILabel labelComponent;

	public GameObject spriteObject;

	private string lastString;

	private void Update()
	{
		if (!(labelComponent.text != lastString))
		{
			return;
		}
		lastString = labelComponent.text;
		float x = labelComponent.transform.localPosition.x;
		Vector2 vector = NGUIText.CalculatePrintedSize(lastString);
		Vector3 localPosition = spriteObject.transform.localPosition;
		localPosition.x = x + vector.x + 25f + 10f;
		spriteObject.transform.localPosition = localPosition;
	}
}
