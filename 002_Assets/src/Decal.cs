/*
 * Places a mesh decal at a ray hit and removes it through the decal manager once its lifetime
 * ends, optionally fading its alpha over the final seconds. Objects can be reused after removal,
 * so enabling restores the alpha that was captured before the previous fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Decal : MonoBehaviour, ISerializationCallbackReceiver
{
	public DecalManager.DecalCategory m_Category;
	public bool m_FadeOnKill = true;
	public float m_TimeToLive = 5;
	public float m_FadeTime = 2;
	public bool m_RemoveOffscreen = true;
	/// <summary>
	/// Starts at -1, meaning no fade has yet recorded an alpha to restore.
	/// </summary>
	private float startAlphaValue = -1;
	protected float m_DeathTime;
	protected MeshRenderer m_Renderer;
    private static Color GizmoColor = new Color(0.5f, 0.35f, 0.35f, 0.25f);

	protected virtual void OnEnable ()
	{
		m_DeathTime = Time.time + m_TimeToLive;
		if (m_Renderer != null && startAlphaValue != -1)
		{
			Color col = m_Renderer.material.color;
			col.a = startAlphaValue;
			m_Renderer.material.color = col;
		}
		StartCoroutine(WaitAndKill());
	}

	protected virtual IEnumerator WaitAndKill ()
	{
		if (m_FadeOnKill == true)
		{
			// With TimeToLive 5 and FadeTime 2, the fade begins after 3 seconds and alpha falls
			// linearly; one second before death it is half the starting value.
			yield return new WaitForSeconds(m_TimeToLive - m_FadeTime);
			if (m_Renderer != null)
			{
				this.startAlphaValue = m_Renderer.material.color.a;
				while (Time.time < m_DeathTime)
				{
					float alpha = ((m_DeathTime - Time.time) / m_FadeTime) * startAlphaValue;
					Color color = m_Renderer.material.color;
					color.a = alpha;
					m_Renderer.material.color = color;
					yield return null;
				}
			}
		}
		else
		{
			yield return new WaitForSeconds(m_TimeToLive);
		}

		DecalManager.RemoveDecal(this);
	}

	public virtual void Init (RaycastHit hit, float decalRotation)
	{
		if (m_Renderer == null)
		{
			m_Renderer = gameObject.GetComponent<MeshRenderer>();
			if (m_Renderer == null)
			{
				DecalManager.RemoveDecal(this);
				return;
			}
		}
		
		transform.position = hit.point;
		transform.rotation = Quaternion.FromToRotation(Vector3.up, hit.normal);
		// Applied after aligning up with the surface normal, so the spin is around the normal.
		transform.Rotate(0, decalRotation, 0);
	}

	void OnBecameInvisible ()
	{
		if (gameObject.activeSelf && m_RemoveOffscreen)
		{
			DecalManager.RemoveDecal(this);
		}
	}

	private void OnDrawGizmosSelected ()
	{
		Gizmos.matrix = transform.localToWorldMatrix;
		
		Gizmos.color = GizmoColor;
		Gizmos.DrawCube(Vector3.zero, Vector3.one);
		Gizmos.color = Color.white;
		Gizmos.DrawWireCube(Vector3.zero, Vector3.one);
	}
	
	/// <summary>
	/// Copies the object's scale into the shared material's _Scale property when the shader has
	/// one, which changes it for every user of that material.
	/// </summary>
	public void OnBeforeSerialize()
	{
		if (renderer == null)
		{
			return;
		}
		if (renderer.sharedMaterial.HasProperty("_Scale"))
		{
			renderer.sharedMaterial.SetVector("_Scale", transform.localScale);
		}
	}
	
	public void OnAfterDeserialize()
	{
	}
}
