/*
 * Keeps the label references, index and name for one friends-list row; on start, the popup
 * button's GameObject is renamed to that name.
 */
using UnityEngine;

public class UIFriendsListRow : MonoBehaviour 
{
	public enum UserPresenceUpdate
	{
		STATIC,
		UPDATE_WITH_RULESET_NAME,
		UPDATE_SHORT,
	}
	
	public UILabel userNameLabel;
	public UILabel userStatus;
	public UILabel feedback;
	public int index;
	
	[HideInInspector]
	public GameObject popupContainer = null;
	public GameObject popupButton;

	public string userName;
	public UserPresenceUpdate userPresenceUpdate;

	// Use this for initialization
	void Start ()
	{
		if(popupButton)
			popupButton.name = userName;
	}
}
