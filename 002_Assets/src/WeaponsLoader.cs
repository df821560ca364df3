/*
 * Highlights one of three weapon slots. WeaponSlot renders a single slot: SetActive brightens or
 * dims its underlay, number and icon sprites and shows the name and info bar with tweens, or
 * rewinds those tweens and hides them. WeaponsLoader reads the float activeWeapon every frame,
 * picks a slot from its range, and calls SetActive only on slots whose state must change, so
 * tweens are not restarted every frame.
 */
using UnityEngine;

public class WeaponSlot: MonoBehaviour
{
    public bool weaponActive;
    public string weaponName;
    public GameObject underlayObject;
    public GameObject numObject;
    public GameObject iconObject;
    public GameObject nameObject;
    public GameObject infoBarObject;
    UISprite underlaySprite;
    UISprite numSprite;
    UISprite iconSprite;
    UILabel nameLabel;
    TweenPosition nameTweenPosition;
    TweenAlpha nameTweenAlpha;
    TUUITweenFloatParam infoBarTweenParam;

    /// <summary>
    /// Sprite alpha for the selected slot; unselected slots are dimmed to 0.6.
    /// </summary>
    private float activeAlpha = 1;
    private float inactiveAlpha = 0.6f;

    public void SetActive(bool status)
    {
        weaponActive = status;
        if (weaponActive)
        {
            underlaySprite.color = new Color(1,1,1,activeAlpha);
            numSprite.color = new Color(1, 1, 1, activeAlpha);
            iconSprite.color = new Color(1, 1, 1, activeAlpha);
            // The objects are shown before their tweens play, so the tweens run on active objects.
            nameObject.SetActive(true);
            infoBarObject.SetActive(true);

            nameTweenPosition.Play(true);
            nameTweenAlpha.Play(true);
            infoBarTweenParam.Play(true);
        }
        else
        {
            underlaySprite.color = new Color(1, 1, 1, inactiveAlpha);
            numSprite.color = new Color(1, 1, 1, inactiveAlpha);
            iconSprite.color = new Color(1, 1, 1, inactiveAlpha);

            // Tweens are rewound before hiding so the next activation plays them from the start.
            nameTweenPosition.ResetToBeginning();
            nameTweenAlpha.ResetToBeginning();
            infoBarTweenParam.ResetToBeginning();

            nameObject.SetActive(false);
            infoBarObject.SetActive(false);
        }
        // The name is refreshed on every call, whether the slot was turned on or off.
        if (nameLabel.text != weaponName)
        {
            nameLabel.text = weaponName;
        }
        

    }

    /// <summary>
    /// SetActive relies on the components cached here, so no slot may be switched before its own
    /// Start has run.
    /// </summary>
    void Start()
    {
        underlaySprite = underlayObject.GetComponent<UISprite>();
        numSprite = numObject.GetComponent<UISprite>();
        iconSprite = iconObject.GetComponent<UISprite>();

        nameLabel = nameObject.GetComponent<UILabel>();
        nameTweenPosition = nameObject.GetComponent<TweenPosition>();
        nameTweenAlpha = nameObject.GetComponent<TweenAlpha>();
        infoBarTweenParam = infoBarObject.GetComponent<TUUITweenFloatParam>();

        // Applies the inspector value of weaponActive so the slot's look matches its flag from the
        // start.
        SetActive(weaponActive);
    }

    void Update()
    {
    }
} // End of Script




public class WeaponsLoader : MonoBehaviour
{
    

    [SerializeField]
    private float _activeWeapon;

    public float activeWeapon
    {
        get { return _activeWeapon; }
        set { _activeWeapon = value; }
    }



    public GameObject weapon1Panel;
    public GameObject weapon2Panel;
    public GameObject weapon3Panel;
    WeaponSlot weaponSlot1;
    WeaponSlot weaponSlot2;
    WeaponSlot weaponSlot3;


    private void UpdateActive()
    {
        // A value strictly between 0 and 1, such as 0.5, selects slot 1.
        if (_activeWeapon > 0 && _activeWeapon < 1)
        {
            if (!weaponSlot1.weaponActive)
            {
                weaponSlot1.SetActive(true);
            }
            if (weaponSlot2.weaponActive)
            {
                weaponSlot2.SetActive(false);
            }
            if (weaponSlot3.weaponActive)
            {
                weaponSlot3.SetActive(false);
            }
        }

        else if ( _activeWeapon < 2)
        {
            // Values from 1 up to but not including 2, such as 1.5, select slot 2.
            if (weaponSlot1.weaponActive)
            {
                weaponSlot1.SetActive(false);
            }
            if (!weaponSlot2.weaponActive)
            {
                weaponSlot2.SetActive(true);
            }
            if (weaponSlot3.weaponActive)
            {
                weaponSlot3.SetActive(false);
            }
        }
        else if ( _activeWeapon < 3)
        {
            // Values from 2 up to but not including 3 select slot 3.
            if (weaponSlot1.weaponActive)
            {
                weaponSlot1.SetActive(false);
            }
            if (weaponSlot2.weaponActive)
            {
                weaponSlot2.SetActive(false);
            }
            if (!weaponSlot3.weaponActive)
            {
                weaponSlot3.SetActive(true);
            }
        }
        else
        {
            // Values of 3 or more leave every slot inactive.
            if (weaponSlot1.weaponActive)
            {
                weaponSlot1.SetActive(false);
            }
            if (weaponSlot2.weaponActive)
            {
                weaponSlot2.SetActive(false);
            }
            if (weaponSlot3.weaponActive)
            {
                weaponSlot3.SetActive(false);
            }
        }
    }

    void Start()
    {
        weaponSlot1 = weapon1Panel.GetComponent<WeaponSlot>();
        weaponSlot2 = weapon2Panel.GetComponent<WeaponSlot>();
        weaponSlot3 = weapon3Panel.GetComponent<WeaponSlot>();
        // Runs the mapping once at start so the panels match activeWeapon before the first Update.
        UpdateActive();
    }

    void Update()
    {
        UpdateActive();
    }
} // End of Script
