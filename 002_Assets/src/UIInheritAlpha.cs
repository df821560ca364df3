/*
 * Empty component that also runs in edit mode and holds no logic.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIInheritAlpha : MonoBehaviour 
	{

}
