/*
 * Destroys its own GameObject whenever DestroyObject is invoked.
 */
using UnityEngine;

public class TUUIRemoveOnComplete : MonoBehaviour
{
	public TUUIRemoveOnComplete()
	{

	}
	
	public void DestroyObject()
	{
		Destroy (gameObject);
	}
}
