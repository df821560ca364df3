/*
 * Builds new GUIStyle instances from the current GUI skin: a box with a generated 26-pixel framed
 * texture, a bold centered label, a button with wider margins and a centered toggle. Each call
 * creates a new style, and GetBoxStyle also creates a new texture.
 */
using UnityEngine;

public static class GUIStyleFactory
{
	private const int HALF_SIZE = 13;

	private const int TEX_SIZE = 26;

	public static GUIStyle GetBoxStyle()
	{
		Color color = new Color(0.2627451f, 0.26666668f, 66f / 255f);
		Color color2 = new Color(23f / 255f, 23f / 255f, 23f / 255f);
		Texture2D texture2D = new Texture2D(TEX_SIZE, TEX_SIZE);
		// Fills the interior from 1 to 24 with the dark color. The loops below then draw a
		// one-pixel frame on the edges and short bracket marks inside the two corners on row 3.
		for (int i = 1; i < 25; i++)
		{
			for (int j = 1; j < 25; j++)
			{
				texture2D.SetPixel(i, j, color2);
			}
		}
		for (int k = 0; k < TEX_SIZE; k++)
		{
			texture2D.SetPixel(k, 0, color);
			texture2D.SetPixel(0, k, color);
			texture2D.SetPixel(25, k, color);
			texture2D.SetPixel(k, 25, color);
		}
		for (int l = 3; l < 12; l++)
		{
			texture2D.SetPixel(3, l, color);
			texture2D.SetPixel(l, 3, color);
			texture2D.SetPixel(22, l, color);
			texture2D.SetPixel(l + 11, 3, color);
		}
		// Apply uploads the pixels set so far; without it the texture would not show them.
		texture2D.Apply();
		return new GUIStyle(GUI.skin.box)
		{
			normal = { background = texture2D },
			border = new RectOffset(HALF_SIZE, HALF_SIZE, HALF_SIZE, HALF_SIZE),
			padding = new RectOffset(10, 10, 10, 10)
		};
	}

	public static GUIStyle GetLabelStyle()
	{
		return new GUIStyle(GUI.skin.label)
		{
			alignment = TextAnchor.MiddleCenter,
			normal = { textColor = new Color(2f / 255f, 229f / 255f, 229f / 255f) },
			fontStyle = FontStyle.Bold,
			fontSize = 16,
			margin = new RectOffset(5, 5, 5, 5)
		};
	}

	public static GUIStyle GetButtonStyle()
	{
		return new GUIStyle(GUI.skin.button)
		{
			margin = new RectOffset(20, 20, 20, 10)
		};
	}

	public static GUIStyle GetToggleStyle()
	{
		return new GUIStyle(GUI.skin.toggle)
		{
			alignment = TextAnchor.MiddleCenter,
			normal = { textColor = new Color(2f / 255f, 229f / 255f, 229f / 255f) },
			fontSize = 14
		};
	}
}
