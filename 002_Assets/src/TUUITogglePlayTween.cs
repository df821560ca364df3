/*
 * Plays the tweens forward or in reverse whenever the UIToggle on this object changes, passing its
 * new value to Play; the handler is registered in Start and removed in OnDestroy.
 */
using UnityEngine;

public class TUUITogglePlayTween : UIPlayTween
{
    void OnHover(bool isOver) { }
    void OnDragOut() { }
    void OnPress(bool isPressed) { }
    void OnClick() { }
    void OnDoubleClick() { }
    void OnSelect(bool selected) { }
    void OnActivate(bool value) { }

    void Start()
    {
        UIToggle ut = GetComponent<UIToggle>();
        EventDelegate.Add(ut.onChange, OnToggle);
    }

    void OnDestroy()
    {
        UIToggle ut = GetComponent<UIToggle>();
        EventDelegate.Remove(ut.onChange, OnToggle);
    }

    void OnToggle()
    {
        UIToggle ut = UIToggle.current;
        Play(ut.value);
    }
}
