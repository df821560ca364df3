/*
 * A matchmaking toast that shows a progress string from its data in a label cached in Awake.
 * Refresh runs Init again, and a null string leaves the label unchanged.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopupMatchmaking : TUUIToastPopUpBase {

	public GameObject labelProgressTextObject;
	public GameObject abandonObject;
	public GameObject goNowObject;

	private UILabel labelProgressText ; 

	// Use this for initialization
	void Awake () {
		labelProgressText = labelProgressTextObject.GetComponent<UILabel>();
	}
	
	public override void OnInit (TUEventToastPopUp data)
	{
		// Null data casts to null and is skipped; data of another type makes the cast throw.
		ToastPopUpMatchmakingData toastPopUpMatchmakingData = (ToastPopUpMatchmakingData)data;
		if(toastPopUpMatchmakingData != null)
		{
			if(toastPopUpMatchmakingData.newValue != null)
			{
				labelProgressText.text = toastPopUpMatchmakingData.newValue;
			}
		}
	}
	
	public override void ContentRefresh (TUEventToastPopUp data)
	{
		Init(data);	
	}
	
}
