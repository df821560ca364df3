/*
 * Activates each configured ground bridge effect object on start, and logs each empty slot instead
 * of failing.
 */
using UnityEngine;
using Logging;

public class GroundBridgeControllerComponent : MonoBehaviour
{
	public GameObject[] m_groundbridgeOpenVFX;

	private void Start()
	{
		SetGroundBridgeVFXOpen(true);
	}

	private void SetGroundBridgeVFXOpen(bool open = true)
	{
		foreach (GameObject gameObject in m_groundbridgeOpenVFX)
		{
			if (gameObject)
			{
				gameObject.SetActive(open);
			}
			else
			{
				Logger.Error<GameLog>(GameLog.GAME_COMPONENTS, new object[]
				{
					"SetGroundBridgeVFXOpen element in m_groundbridgeOpenVFX is null."
				});
			}
		}
	}
}
