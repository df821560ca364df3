/*
 * Loads the scene named by level when this component starts.
 */
using UnityEngine;

public class UILoadLevel : MonoBehaviour
{
	public string level;

	private void Start()
	{
		Application.LoadLevel(level);
	}

	private void Update()
	{
	}
}
