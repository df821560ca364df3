using UnityEngine;
using Game.Progression;

//--------------------------------------------------------------
// Class: UIInGameMapScreen
// Desc: Handles the in game map screen
//--------------------------------------------------------------
public class UIInGameMapScreen : MonoBehaviour
	{
}
