/*
 * Extends UIButton with a selectable toggle state, radio groups and a second set of tint colors
 * for selected states. Every visual change goes through SwitchState, which looks up a handler in
 * stateDelegates by its States value. Unselected states reuse the base hover and press tinting,
 * while selected states tween to colors from selectedState. Setting selected deselects every other
 * TUUIButton and TUUIButtonScale under the same parent that shares radioGroup, then sends
 * ItemSelected or ItemUnselected up the hierarchy.
 */
using UnityEngine;

public class TUUIButton : UIButton
{
    /// <summary>
    /// When false, a release never changes selected; only the hover and press visuals apply.
    /// </summary>
    public bool toggleButton = false;
    /// <summary>
    /// Buttons under the same parent with equal values exclude each other, and the default 0 puts
    /// all such buttons in one group.
    /// </summary>
    public int radioGroup = 0;
    /// <summary>
    /// When false, a click can select but never deselect.
    /// </summary>
    public bool optionCanBeNone = true;

    public TUUISelectedStateColor selectedState = new TUUISelectedStateColor();

    [SerializeField]
    private bool _selected;
    /// <summary>
    /// True while the pointer is over the button; OnPress uses it to tell a release on the button
    /// from a release elsewhere.
    /// </summary>
    protected bool mHighlighted;

    #region Properties

    public bool selected
    {
        get { return _selected; }
        set
        {
            // Assigning the current value does nothing, so no state switch or message follows.
            if (_selected != value)
            {
                _selected = value;
                SwitchState(_selected ? (mHighlighted ? States.Selected_Over : States.Selected_Up) : mHighlighted ? States.Over : States.Up);

                //if we are being selected, then disable the other toggle buttons in the radio group
                if (_selected)
                {
                    Transform ourParent = gameObject.transform.parent;
                    TUUIButton[] btnArray = ourParent.GetComponentsInChildren<TUUIButton>();
                    foreach (var btn in btnArray)
                    {
                        if (btn.gameObject != gameObject && btn.radioGroup == radioGroup)
                        {
                            // Setting false on the others takes the unselected path, so the change
                            // does not cascade further.
                            btn.selected = false;
                        }
                    }

                    TUUIButtonScale[] scaleArray = ourParent.GetComponentsInChildren<TUUIButtonScale>();
                    foreach (var btn in scaleArray)
                    {
                        if (btn.gameObject != gameObject && btn.radioGroup == radioGroup)
                        {
                            btn.selected = false;
                        }
                    }
                }

                // Sent on both transitions with this GameObject as the argument; a receiver is not
                // required.
                SendMessageUpwards(_selected ? "ItemSelected" : "ItemUnselected", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

    #endregion

    #region State Switch Handlers

    private void SwitchState_Up() { base.OnHover(false); }
    private void SwitchState_Over() { base.OnHover(true); }
    private void SwitchState_Down() { base.OnPress(true); }

    private void SwitchState_SelectedUp()
    {
        if (enabled)
        {
            TweenColor.Begin(tweenTarget, duration, selectedState.selectedUp);
            mHighlighted = false;
        }
    }

    private void SwitchState_SelectedOver()
    {
        if (enabled)
        {
            TweenColor.Begin(tweenTarget, duration, selectedState.selectedHover);
            mHighlighted = true;
        }
    }

    private void SwitchState_SelectedDown()
    {
        if (enabled)
        {
            TweenColor.Begin(tweenTarget, duration, selectedState.selectedPressed);
            mHighlighted = true;
        }
    }

    private void SwitchState_Disabled() { }

    #endregion

    private delegate void SwitchStateDelegate();

    /// <summary>
    /// Indexed by the integer value of States, with one slot per enum member.
    /// </summary>
    private SwitchStateDelegate[] stateDelegates = new SwitchStateDelegate[System.Enum.GetValues(typeof(States)).Length];

    public enum States
    {
        Up, Over, Down, Selected_Up, Selected_Over, Selected_Down, Disabled
    }

    #region Unity Overrides

    private void Awake()
    {
        stateDelegates[(int)States.Up] = SwitchState_Up;
        stateDelegates[(int)States.Over] = SwitchState_Over;
        stateDelegates[(int)States.Down] = SwitchState_Down;
        stateDelegates[(int)States.Selected_Up] = SwitchState_SelectedUp;
        stateDelegates[(int)States.Selected_Over] = SwitchState_SelectedOver;
        stateDelegates[(int)States.Selected_Down] = SwitchState_SelectedDown;
        stateDelegates[(int)States.Disabled] = SwitchState_Disabled;

        //Ensures that listening objects recieve our selected message when we init
        if (_selected)
        {
            // Clearing the field first makes the setter see a change, so a serialized true runs
            // the full selection path.
            _selected = false;
            selected = true;
        }
    }

    #endregion

    public void SwitchState(States state)
    {
        // Out-of-range or unassigned states are ignored, so calls made before Awake do nothing.
        if (stateDelegates.Length > (int)state)
        {
            SwitchStateDelegate stateMethod = stateDelegates[(int)state];
            if (stateMethod != null)
                stateMethod();
        }
    }

    protected override void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // Only touch ids -1 and 0 are handled; other ids are ignored.
            if (UICamera.currentTouchID == -1 || UICamera.currentTouchID == 0)
            {
                // A toggle changes only on release, and only while the pointer is still over the
                // button.
                if (!isPressed && mHighlighted && toggleButton)
                {
                    if (optionCanBeNone)
                    {
                        selected = !selected;
                    }
                    else
                    {
                        if (!selected)
                            selected = !selected;
                    }
                }

                if (mHighlighted)
                {
                    SwitchState(isPressed ? (_selected ? States.Selected_Down : States.Down) : (_selected ? States.Selected_Over : States.Over));
                }
                else
                {
                    OnHover(false);
                }
            }
        }
    }

    /// <summary>
    /// Records the hover and picks the selected or plain variant of the matching state.
    /// </summary>
    protected override void OnHover(bool isOver)
    {
        if (enabled)
        {
            mHighlighted = isOver;
            SwitchState(isOver ? (_selected ? States.Selected_Over : States.Over) : (_selected ? States.Selected_Up : States.Up));
        }
    }
}
