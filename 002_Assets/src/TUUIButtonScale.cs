/*
 * Extends NGUI's hover and press scale tween into a button that can also stay selected,
 * checkbox-style through toggleButton and radio-style through radioGroup. Every visual change goes
 * through SwitchState, which maps a States value to a handler. Unselected states defer to the base
 * class's hover and press behaviour, while selected states tween to mScale multiplied by the
 * matching selectedState vector. Setting selected clears same-group siblings under the same parent
 * and notifies ancestors with ItemSelected or ItemUnselected.
 */
using System;
using UnityEngine;

/// <summary>
/// Mixture between the built in UIButtonScale and UIToggle
/// </summary>

public class TUUIButtonScale : UIButtonScale
{
    public bool toggleButton = false;             // if this button should toggle between states the behavior of a checkbox?
    public int radioGroup = 0;                     // part of other radio group? Only one button per group can be active at once
    [SerializeField] private bool _selected = false;
    public TUUISelectedStateVector3 selectedState = new TUUISelectedStateVector3();

    public enum States
    {
        Up,
        Over,
        Down,
        Selected_Up,
        Selected_Over,
        Selected_Down,
        Disabled
    }

    private delegate void SwitchStateDelegate();

    /// <summary>
    /// Sized from the enum's value count (seven), so each States value indexes one slot; Awake
    /// fills them.
    /// </summary>
    private SwitchStateDelegate[] stateDelegates = new SwitchStateDelegate[Enum.GetValues(typeof(States)).Length];

    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            if (_selected != value)
            {
                _selected = value;
                // Picks the state from the selection and the base class's hover flag: selected and
                // hovered gives Selected_Over, while unselected and not hovered gives Up.
                SwitchState(_selected ? mHighlighted ? States.Selected_Over : States.Selected_Up : mHighlighted ? States.Over : States.Up);
                if (_selected)
                {
                    Transform parent = gameObject.transform.parent;
                    // Only objects under this object's parent are searched. Each one cleared runs
                    // its own setter, and the _selected != value guard keeps already-clear
                    // siblings from re-notifying or recursing.
                    TUUIButton[] tuiToggles = parent.GetComponentsInChildren<TUUIButton>();
                    foreach (TUUIButton t in tuiToggles)
                    {
                        if (t.gameObject != gameObject && t.radioGroup == radioGroup)
                        {
                            t.selected = false;
                        }
                    }

                    TUUIButtonScale[] tuiButtons = parent.GetComponentsInChildren<TUUIButtonScale>();
                    foreach (TUUIButtonScale t in tuiButtons)
                    {
                        if (t.gameObject != gameObject && t.radioGroup == radioGroup)
                        {
                            t.selected = false;
                        }
                    }
                }
                SendMessageUpwards(_selected ? "ItemSelected" : "ItemUnselected", gameObject, SendMessageOptions.DontRequireReceiver);
            }
        }
    }

	private void SwitchState_Up()
	{
		// Calls the base handler directly, because this class's OnHover override routes back
		// through SwitchState and would loop.
		base.OnHover(false);
	}

	private void SwitchState_Over()
	{
		base.OnHover(true);
	}

	private void SwitchState_Down()
	{
		base.OnPress(true);
	}

    private void SwitchState_SelectedUp()
    {
        if (base.enabled)
        {
            // Vector3.Scale multiplies per axis, so mScale (1,1,1) with selectedUp (1.2,1.2,1)
            // tweens to (1.2,1.2,1).
            TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, selectedState.selectedUp));
            mHighlighted = false;
        }
    }

    private void SwitchState_SelectedOver()
    {
        if (base.enabled)
        {
            TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, selectedState.selectedHover));
            mHighlighted = true;
        }
    }

    private void SwitchState_SelectedDown()
    {
        if (base.enabled)
        {
            TweenScale.Begin(tweenTarget.gameObject, duration, Vector3.Scale(mScale, selectedState.selectedPressed));
            mHighlighted = true;
        }
    }

    private void SwitchState_Disabled()
    {
    }

    void Awake()
    {
        stateDelegates[(int)States.Up] = SwitchState_Up;
        stateDelegates[(int)States.Over] = SwitchState_Over;
        stateDelegates[(int)States.Down] = SwitchState_Down;
        stateDelegates[(int)States.Selected_Up] = SwitchState_SelectedUp;
        stateDelegates[(int)States.Selected_Over] = SwitchState_SelectedOver;
        stateDelegates[(int)States.Selected_Down] = SwitchState_SelectedDown;
        stateDelegates[(int)States.Disabled] = SwitchState_Disabled;

        // A flag serialized as true is cleared and then set again, so the setter runs its tween,
        // sibling clearing and message after the delegates exist.
        if (_selected)
        {
            _selected = false;
            selected = true;
        }
    }

    public void SwitchState(States state)
    {
        if (stateDelegates.Length > (int)state)
        {
            SwitchStateDelegate d = stateDelegates[(int)state];

            if (d != null)
            {
                d();
            }
        }
    }

    override protected void OnPress(bool isPressed)
    {
        if (enabled)
        {
            // Toggling happens on release only while the pointer is still over the button. For
            // example, an unselected toggle released while highlighted becomes selected and ends
            // in Selected_Over.
            if (!isPressed && mHighlighted && toggleButton)
            {
                selected = !selected;
            }

            if (mHighlighted)
            {
                SwitchState(isPressed ? _selected ? States.Selected_Down : States.Down : _selected ? States.Selected_Over : States.Over);
            }
            else
            {
                // Releasing off the button falls back to the plain hover-out path.
                OnHover(false);
            }
        }
    }

    override protected void OnHover(bool isOver)
    {
        if (enabled)
        {
            SwitchState(isOver ? _selected ? States.Selected_Over : States.Over : _selected ? States.Selected_Up : States.Up);
        }
    }
}
