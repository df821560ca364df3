/*
 * Lets a GameObject carry a reference to one AudioSourceGroupComponent.
 */
using UnityEngine;

public class AudioSourceGroupLink : MonoBehaviour 
{
	public AudioSourceGroupComponent LinkedComponent;
}
