/*
 * Shows the owner user's RMTC wallet balance in a label and, each time the balance changes, adds a
 * floating mark showing the difference built from one of two prefabs. Start finds the wallet
 * through the owner network user, and Update polls it every frame while assetsPanel is assigned.
 */
using UnityEngine;

public class TUUIRMTC : MonoBehaviour 
{
	public float currentValue = 0;
	private UILabel quantityLabel;
	private MTXProviderClient mtx= null;
	private NetworkUserClient user= null;
	public GameObject assetsPanel;
	public GameObject quantityObject;
	public GameObject addRMTCMarkPrefab;
	public GameObject removeRMTCMarkPrefab;
	public GameObject marksPanelObject;
	public UIWidget bgWidget;
	private float lastValue = 0;
	
	/// <summary>
	/// A zero difference adds no mark; positive values get a "+" prefix, while negative ones
	/// already print their minus sign. The tween's eventReceiver is set to the mark itself.
	/// </summary>
	void AddRMTCMark (float value) 
	{
		if (value > 0)
		{
			GameObject markObject;
			markObject = NGUITools.AddChild(marksPanelObject, addRMTCMarkPrefab);
			UILabel markLabel =  markObject.GetComponent<UILabel>();
			TweenPosition tweenPos =  markObject.GetComponent<TweenPosition>();
			
			markLabel.text = "+" + value;
			tweenPos.eventReceiver = markObject;
		}
		else if (value < 0)
		{
			GameObject markObject;
			markObject = NGUITools.AddChild(marksPanelObject, removeRMTCMarkPrefab);
			UILabel markLabel =  markObject.GetComponent<UILabel>();
			TweenPosition tweenPos =  markObject.GetComponent<TweenPosition>();
			
			markLabel.text = value.ToString();
			tweenPos.eventReceiver = markObject;
		}
	}
	
	/// <summary>
	/// A missing provider or wallet reads as 0, and negative balances are clamped to 0. Example:
	/// last value 100 and a new balance of 130 add a "+30" mark; because lastValue starts at 0, the
	/// first call after Start adds a mark for the whole starting balance.
	/// </summary>
	void UpdateValue() 
	{		
		currentValue = mtx != null && mtx.AccountWallet != null ? (float) mtx.AccountWallet.GetBalance(MTXCurrency.RMTC) : 0;
		currentValue = currentValue < 0 ? 0 : currentValue;
		
		if (lastValue != currentValue)
		{
			float lastValueForMark = currentValue - lastValue;
			AddRMTCMark(lastValueForMark);
		}
		
		lastValue = currentValue;
		
		quantityLabel.text = currentValue.ToString("0");
	}
	
	/// <summary>
	/// The wallet provider is resolved once; if there is no owner network user at this point, the
	/// balance keeps showing 0.
	/// </summary>
	void Start () 
	{
		user = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
        if (user != null) 
        {
        	mtx = user.gameObject.GetComponent<MTXProviderClient>();
		}
		if (quantityObject != null)
		{
			quantityLabel = quantityObject.GetComponent<UILabel>();
		}
		
		UpdateValue();
	}
	
	// Update is called once per frame
	void Update () 
	{
		// No polling or label update happens while assetsPanel is unassigned.
		if (assetsPanel == null)
			return;
		
		UpdateValue();
	}
}
