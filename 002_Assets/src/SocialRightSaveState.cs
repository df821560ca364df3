/*
 * Singleton that keeps which social panel tab and friends-list sub-tab are open, plus the friends
 * list component. No tab is open by default.
 */
using UnityEngine;

public class SocialRightSaveState : RegistrySingleton<SocialRightSaveState>
{
	public enum OpenFriendsListTab
	{
		Friends,
		Ignores
	}

	public enum OpenTab
	{
		Queue,
		Grouping,
		Friends,
		None
	}

	public SocialRightSaveState.OpenTab openTab = SocialRightSaveState.OpenTab.None;
	public SocialRightSaveState.OpenFriendsListTab openFriendsListTab;

	public UIFriendsList friendsListComponent = null;

	void Start ()
	{
	}

	void Update ()
	{
	}
}
