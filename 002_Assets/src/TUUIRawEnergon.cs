/*
 * Shows the local owner's raw energon total as a rounded label and a slider fraction, polled every
 * frame. UpdateValue adds the character's main store to its trickle bucket, and only when that
 * total differs from the last shown value does it clamp it, spawn a floating gain or loss mark,
 * refresh the label and slider, and push a ten-second deadline forward with the panels at full
 * alpha. Once that deadline passes, the panels drop to half alpha. Start caches the slider, label
 * and panels before the first UpdateValue, which relies on them.
 */
using UnityEngine;

public class TUUIRawEnergon : MonoBehaviour
{
	public float maxValue;
	float currentValue;
	public GameObject quantityObject;
	UILabel quantityLabel;
	UISlider slider;
	public GameObject addEnergonMarkPrefab;
	public GameObject removeEnergonMarkPrefab;
	public float resetTime;
    public UIPanel[] panelComponents;
	float storedValue;
    GameObject localUser;
    NetworkUserClientState networkUserClientState;

    public TUUIRawEnergon()
	{
		// Starting at -1 makes a first total of 0 or more count as a change, so the bar is drawn
		// at once. For example, a first total of 250 gives a delta of 251 and a "+251" mark.
		storedValue=-1;
	}

    /// <summary>
    /// Spawns a mark only for a non-zero delta. A negative delta already carries its minus sign
    /// when turned into text. The tween's event receiver is the mark itself, so any finish callback
    /// the tween calls runs on that mark.
    /// </summary>
    void AddEnergonMark(float delta)
	{
		if(delta>0)
		{
			GameObject newMark = NGUITools.AddChild (gameObject,addEnergonMarkPrefab);
			UILabel newMarkLabel = newMark.GetComponent<UILabel> ();
			TweenPosition newMarkTween = newMark.GetComponent<TweenPosition> ();

			newMarkLabel.text = "+"+delta;
			newMarkTween.eventReceiver = newMark;
		}
		else if(delta<0)
		{
			GameObject newMark = NGUITools.AddChild (gameObject,removeEnergonMarkPrefab);
			UILabel newMarkLabel = newMark.GetComponent<UILabel> ();
			TweenPosition newMarkTween = newMark.GetComponent<TweenPosition> ();
			
			newMarkLabel.text = ""+delta;
			newMarkTween.eventReceiver = newMark;
		}
	}

	/// <summary>
	/// Returns 0 when there is no user, no NetworkUserClientState or no character. Otherwise the
	/// trickle bucket is truncated before it is added: 300 main plus 12.9 trickle gives 312.
	/// </summary>
	public int GetTotalRawEnergon(NetworkUserClient user)
	{
		if(user)
		{
			NetworkUserClientState state = user.GetComponent<NetworkUserClientState>();
			
			if(state!=null)
			{
				if(state.Character!=null)
				{
					int trickleValue = (int)state.Character.TrickleBucket;
					int mainValue = state.Character.EnergonMainStore;
					
					int totalEnergonValue = mainValue + trickleValue;
					
					return totalEnergonValue;
				}
			}
		}

        return 0;
	}

	void UpdateValue()
	{
        //Check to see if we need to reset/show the UI elements
        if (Time.time > resetTime)
        {
            // This runs on every frame after the deadline, not just once, so the panels stay
            // dimmed until the next change.
            foreach (UIPanel component in panelComponents)
            {
                component.alpha = 0.5f;
            }            
        }

		currentValue = GetTotalRawEnergon (RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser);

        //Check for change before setting anything on the slider
		if(currentValue!=storedValue)
		{
            //initialise more members if null
            if (!localUser)
            {
                localUser = IGameUI.GetLocalUser();
            }

            if (!networkUserClientState && localUser)
            {
                networkUserClientState = localUser.GetComponent<NetworkUserClientState>();
            }

		
			// Each change resets maxValue to 99999, so an inspector value never scales the slider.
			// For example, a total of 49999 sets the slider to about 0.5.
			maxValue = 99999;
			
			currentValue = currentValue<0?0:currentValue;
			currentValue = currentValue>maxValue?maxValue:currentValue;
			// Taken after clamping, so a jump past 99999 shows only the part up to the cap.
			float delta = currentValue - storedValue;
			
			AddEnergonMark(delta);
			
			quantityLabel.text = currentValue.ToString("0");
			
			slider.value = currentValue/maxValue;
			storedValue = currentValue;
            resetTime = Time.time + 10;

            foreach (UIPanel component in panelComponents)
            {
                component.alpha = 1.0f;
            }          
        }
	}

	// Use this for initialization
	void Start ()
	{
		slider = GetComponent<UISlider>();
		quantityLabel = quantityObject.GetComponent<UILabel>();
        // Replaces the inspector array with every UIPanel on this object and its children, and
        // these are the panels that UpdateValue fades.
        panelComponents = GetComponentsInChildren<UIPanel>();
        UpdateValue ();
	}
	
	// Update is called once per frame
	void Update ()
	{
		UpdateValue ();
	}
}
