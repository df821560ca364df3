/*
 * Base tooltip widget. It follows the mouse each frame with pixel offsets, renames itself after
 * its initiator, and passes dataStoreStrings by index to its value components. Subclasses replace
 * UpdatePosition or Reposition to change the placement.
 */
using UnityEngine;

public class TUUITooltipWidget : MonoBehaviour
{
	protected GameObject m_Initiator;

	[SerializeField]
	private TUUIDataStoreBaseValue[] m_ValueComponents;

	[HideInInspector]
	public PopupStyle type;

	public int m_xOffset;

	public int m_yOffset;

	private string[] m_dataStoreStrings;

	/// <summary>
	/// A null initiator is stored but leaves the name unchanged.
	/// </summary>
	public GameObject initiator
	{
		get
		{
			return this.m_Initiator;
		}
		set
		{
			this.m_Initiator = value;
			if (this.m_Initiator != null)
			{
				base.name = this.m_Initiator.name;
			}
		}
	}

	public string[] dataStoreStrings
	{
		get
		{
			return this.m_dataStoreStrings;
		}
		set
		{
			this.m_dataStoreStrings = value;
			for (int i = 0; i < this.m_ValueComponents.Length; i++)
			{
				// Example: three components and two strings give the third component a null path;
				// a null array gives every component a null path.
				this.m_ValueComponents[i].path = ((this.m_dataStoreStrings != null && i < this.m_dataStoreStrings.Length) ? this.m_dataStoreStrings[i] : null);
			}
		}
	}

	private void Start()
	{
		this.UpdatePosition();
	}

	private void Update()
	{
		this.UpdatePosition();
	}

	protected virtual void UpdatePosition()
	{
		UICamera uICamera = UICamera.FindCameraForLayer(base.gameObject.layer);
		if (uICamera != null && uICamera.cachedCamera != null)
		{
			Vector3 vector = uICamera.cachedCamera.ScreenToWorldPoint(Input.mousePosition);
			// The widget needs a parent transform, because the world point is made local to it.
			Vector3 localPosition = base.transform.parent.InverseTransformPoint(vector);
			localPosition.x += (float)this.m_xOffset;
			localPosition.y += (float)this.m_yOffset;
			localPosition.z = 0f;
			base.transform.localPosition = localPosition;
		}
	}

	public virtual void Reposition()
	{
	}
}
