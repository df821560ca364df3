/*
 * Each frame, builds a clip region centred at zero with size z by w, and writes it to the panel
 * only when it differs.
 */
using UnityEngine;

public class TUUIPanelClipInterface : MonoBehaviour
{
	public UIPanel panel;

	private float _z = 1f;

	private float _w = 1f;

	public float z
	{
		get
		{
			return this._z;
		}
		set
		{
			this._z = value;
		}
	}

	public float w
	{
		get
		{
			return this._w;
		}
		set
		{
			this._w = value;
		}
	}

	private void Update()
	{
		Vector4 baseClipRegion = new Vector4(0f, 0f, this._z, this._w);
		if (this.panel.baseClipRegion == baseClipRegion)
		{
			return;
		}
		this.panel.baseClipRegion = baseClipRegion;
	}
}
