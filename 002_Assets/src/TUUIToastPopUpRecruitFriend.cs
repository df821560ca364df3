/*
 * A toast popup with two buttons: the recruit handler opens an external web page. Both handlers
 * then dispatch a RecruitHidden event with true and hide the popup; init and refresh do nothing.
 */
using Assets.Scripts.Game.Events.Systems;
using TFUMod;
using UnityEngine;

public class TUUIToastPopupRecruitFriend : TUUIToastPopUpBase
{
	public override void OnInit(TUEventToastPopUp data)
	{	
	}
	
	private void OnRecruitClick()
	{
		Hooks.OpenURL("https://www.game-community.example/community/recruit-a-friend");
		bool defaultValue = true;
		EventDispatcher.instance.DispatchEvent(new RecruitHidden(), defaultValue);
		Hide();
	}
	
	private void OnCancelClick()
	{
		bool defaultValue = true;
		EventDispatcher.instance.DispatchEvent(new RecruitHidden(), defaultValue);
		Hide();
	}
	
	public override void ContentRefresh(TUEventToastPopUp data)
	{
	}
}
