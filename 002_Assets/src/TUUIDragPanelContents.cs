using UnityEngine;

/// <summary>
/// Add this script to each panel's content to add a drag functionality.
/// This script doesn't actually drag anything by itself. Rather it works with an existing
/// UIDraggablePanel, enabling it to be dragged by its contents.
/// </summary>

public class TUUIDragPanelContents : UIDragScrollView
{
    /// <summary>
    /// Each flag gates one forwarded event, so contents can, for example, scroll the view without
    /// starting drags.
    /// </summary>
    public bool onPress = true;
    public bool onDrag = true;
    public bool onScroll = true;

    /// <summary>
    /// Mouse down event.
    /// </summary>

    protected override void OnPress(bool pressed)
    {
        if (onPress)
        {
            base.OnPress(pressed);
        }
    }

    /// <summary>
    /// Mouse drag event.
    /// </summary>

    protected override void OnDrag(Vector2 delta)
    {
        if (onDrag)
        {
            base.OnDrag(delta);
        }
    }

    /// <summary>
    /// Mouse scroll event.
    /// </summary>

    protected override void OnScroll(float delta)
    {
        if (onScroll)
        {
            base.OnScroll(delta);
        }
    }
}
