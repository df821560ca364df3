/*
 * Every frame, copies one axis of this object's local position or local scale into all three axes;
 * for example, a scale of (2, 3, 4) with axis Y becomes (3, 3, 3).
 */
using UnityEngine;

public class TUUIMakeUniform : MonoBehaviour
{
	public enum UniformType
	{
		Position,
		Scale
	}
	public enum UniformAxis
	{
		X,
		Y,
		Z
	}
	public TUUIMakeUniform.UniformType type;
	public TUUIMakeUniform.UniformAxis axis;
	private void Update()
	{
		Vector3 vector = base.transform.localPosition;
		if (this.type == TUUIMakeUniform.UniformType.Scale)
		{
			vector = base.transform.localScale;
		}
		float num = vector.x;
		if (this.axis == TUUIMakeUniform.UniformAxis.Y)
		{
			num = vector.y;
		}
		else if (this.axis == TUUIMakeUniform.UniformAxis.Z)
		{
			num = vector.z;
		}
		vector.Set(num, num, num);
		if (this.type == TUUIMakeUniform.UniformType.Position)
		{
			base.transform.localPosition = vector;
		}
		else if (this.type == TUUIMakeUniform.UniformType.Scale)
		{
			base.transform.localScale = vector;
		}
	}
}
