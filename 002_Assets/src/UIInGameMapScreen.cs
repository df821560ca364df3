using UnityEngine;
using Game.Progression;
using Game.Utility;

//--------------------------------------------------------------
// Class: UIInGameMapScreen
// Desc: Handles the in game map screen
//--------------------------------------------------------------
public class UIInGameMapScreen : MonoBehaviour
	{
}
