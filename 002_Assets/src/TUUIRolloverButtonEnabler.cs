/*
 * Each frame, writes to the data store whether either button is hovered, at m_UIProperty with
 * "<ObjectName>" replaced by this object's name; nothing is written unless all three fields are
 * set.
 */
using System;
using UnityEngine;

public class TUUIRolloverButtonEnabler : MonoBehaviour
{
	public GameObject m_button1;
	public GameObject m_button2;

	public string m_UIProperty;

	private void Update()
	{
		bool flag = false;
		if (this.m_button1 != null && this.m_button2 != null && this.m_UIProperty != null)
		{
			if (UICamera.hoveredObject == this.m_button1)
			{
				flag = true;
			}
			if (UICamera.hoveredObject == this.m_button2)
			{
				flag = true;
			}
			string path = this.m_UIProperty.Replace("<ObjectName>", base.gameObject.name);
			TUUIDataStore.instance.SetValue<bool>(path, flag);
		}
	}
}
