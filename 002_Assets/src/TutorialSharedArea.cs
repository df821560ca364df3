/*
 * Empty MonoBehaviour that a TutorialSharedSection can reference as its sharedArea.
 */
using UnityEngine;

public class TutorialSharedArea : MonoBehaviour
{
	
}
