/*
 * Gathers the components used to target one game object once, at construction, and is also
 * reachable under the alias Target. The target handler is read from the object itself, while the
 * health, proxy and character controller components are searched for up through its parents.
 */
global using Target = TargetableObject;
using UnityEngine;

public class TargetableObject
{
	public GameObject m_Object;

	public TargetHandler m_TargetHandler;

	public HealthComponent m_HealthComponent;

	public PlayerControlProxy m_ProxyComponent;

	public CharacterController m_CharacterController;

	public HighlightableObject m_Highlight;

	public TargetableObject(GameObject obj)
	{
		m_Object = obj;
		m_TargetHandler = obj.GetComponent<TargetHandler>();
		// Health is looked up only when a handler exists and asks for a health check; otherwise it
		// stays null, as does the highlight when there is no handler.
		if ((bool)m_TargetHandler && m_TargetHandler.RequiresHealthCheck())
		{
			m_HealthComponent = GameObjectExtensions.GetComponentInParents<HealthComponent>(obj, true);
		}
		else
		{
			m_HealthComponent = null;
		}
		m_ProxyComponent = GameObjectExtensions.GetComponentInParents<PlayerControlProxy>(obj, true);
		m_CharacterController = GameObjectExtensions.GetComponentInParents<CharacterController>(obj, true);
		if ((bool)m_TargetHandler)
		{
			m_Highlight = m_TargetHandler.GetHighlight();
		}
		else
		{
			m_Highlight = null;
		}
	}
}
