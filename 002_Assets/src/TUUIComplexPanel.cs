/*
 * Lays out a two-panel inventory that slides horizontally between a left and a right view. Resize
 * measures the side panels' on-screen widths, places the constraint transforms and goal markers
 * from that width, and sets how many item columns the grid fits. SwitchState moves this object to
 * a goal, instantly or with a half-second tween, and mirrors the navigation buttons. Update drives
 * both, by default only for a few frames after the screen size changes, while the click handlers
 * flip or force the view.
 */
using UnityEngine;
using System;
using Object = UnityEngine.Object;

public class TUUIComplexPanel : MonoBehaviour
{
    public UIPanel              draggablePanel;
    public Transform            leftPanelConstrain;
    public Transform            rightPanelConstrain;
    public UIGrid               itemsGrid;
    public UIPanel              leftPanel;
    public UIPanel              rightPanel;
    public GameObject           leftNavigationButton;
    public GameObject           rightNavigationButton;
    public Transform            leftGoal;
    public Transform            rightGoal;
    protected Vector2           lastScreenSize;
    private TweenPosition       mStateTween;
	public bool onlyOnResize = true;
	public int resizeUpdates = 5;
	/// <summary>
	/// Counts the frames of layout still owed after a resize. Because lastScreenSize starts at
	/// zero, the first frames are handled as a resize.
	/// </summary>
	protected int m_nResizeUpdatesLeft = 5;
    public TUIInventoryState    m_CurrentState = TUIInventoryState.Right;

    public enum TUIInventoryState
    {
        Left,
        Right
    }

    protected void Update()
    {
		if (onlyOnResize)
		{
			if (lastScreenSize.x != Screen.width || lastScreenSize.y != Screen.height)
			{
				// With resizeUpdates 5, this frame drops the count to 4 and four more frames run
				// Resize. The frame that reaches 0 also snaps to the current state, and the frame
				// after returns early.
				m_nResizeUpdatesLeft = resizeUpdates;
			}
			else if (m_nResizeUpdatesLeft <= 0)
			{
				return ;
			}
			
			m_nResizeUpdatesLeft--;
		}
		
		lastScreenSize.Set(Screen.width, Screen.height);
        Resize();
		if (!onlyOnResize || m_nResizeUpdatesLeft <= 0)
		{
        	SwitchState(m_CurrentState, true);
		}
    }

    // Process the Constraint panels, building any necessary item drawing constraints
    private void Resize()
    {
        // Zeroing the local x before measuring removes any slide, so widths and goals are computed
        // from the centred layout; the snap in Update restores the slide.
        transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);

        Vector3 leftPoint = Vector3.zero;
        Vector3 rightPoint = Vector3.zero;
        UICamera c = UICamera.FindCameraForLayer(gameObject.layer);

        if (c != null && c.cachedCamera != null)
        {
            int leftOffset = 0;
            if (leftPanel)
            {
                Bounds leftBounds = NGUIMath.CalculateAbsoluteWidgetBounds(leftPanel.transform);
                Vector3 leftMin = c.cachedCamera.WorldToScreenPoint(leftBounds.min);
                Vector3 leftMax = c.cachedCamera.WorldToScreenPoint(leftBounds.max);
                // Widths are taken in screen pixels, so the two panels compare directly; an absent
                // panel counts as 0.
                leftOffset = Mathf.FloorToInt(leftMax.x - leftMin.x);
            }
            
            int rightOffset = 0;
            if (rightPanel)
            {
                Bounds rightBounds = NGUIMath.CalculateAbsoluteWidgetBounds(rightPanel.transform);
                Vector3 rightMin = c.cachedCamera.WorldToScreenPoint(rightBounds.min);
                Vector3 rightMax = c.cachedCamera.WorldToScreenPoint(rightBounds.max);
                rightOffset = Mathf.FloorToInt(rightMax.x - rightMin.x);
            }

            // On a 1024-pixel screen with panels 300 and 200 wide, xOffset is 300, leftPoint sits
            // at screen x 150 and rightPoint at 874. leftGoal lands at 362 and rightGoal at 662.
            int xOffset = Mathf.Max(leftOffset, rightOffset);
            leftPoint = c.cachedCamera.ScreenToWorldPoint(new Vector3(xOffset * 0.5f, 0, 0));
            rightPoint = c.cachedCamera.ScreenToWorldPoint(new Vector3(lastScreenSize.x - (xOffset * 0.5f), 0, 0));

            if (leftGoal)
            {
                Vector3 goalLoc = c.cachedCamera.ScreenToWorldPoint(new Vector3((lastScreenSize.x - xOffset) * 0.5f, 0, 0));
                goalLoc = leftGoal.parent.InverseTransformPoint(goalLoc);
                goalLoc.Set(goalLoc.x, leftGoal.localPosition.y, leftGoal.localPosition.z);
                leftGoal.localPosition = goalLoc;
            }

            if (rightGoal)
            {
                Vector3 goalLoc = c.cachedCamera.ScreenToWorldPoint(new Vector3((lastScreenSize.x + xOffset) * 0.5f, 0, 0));
                goalLoc = rightGoal.parent.InverseTransformPoint(goalLoc);
                goalLoc.Set(goalLoc.x, rightGoal.localPosition.y, rightGoal.localPosition.z);
                rightGoal.localPosition = goalLoc;
            }
        }

        if (leftPanelConstrain)
        {
            leftPoint.Set(leftPoint.x, leftPanelConstrain.transform.position.y, leftPanelConstrain.transform.position.z);
            leftPanelConstrain.transform.position = leftPoint;
        }

        if (rightPanelConstrain)
        {
            rightPoint.Set(rightPoint.x, rightPanelConstrain.transform.position.y, rightPanelConstrain.transform.position.z);
            rightPanelConstrain.transform.position = rightPoint;
        }

        if (itemsGrid != null)
        {
            Vector3 l = itemsGrid.transform.InverseTransformPoint(leftPoint);
            Vector3 r = itemsGrid.transform.InverseTransformPoint(rightPoint);
            // Usable width between the points in grid space, less the clip softness on both sides.
            // For example, 724 - 2*4 = 716, which over 100-wide cells floors to 7 columns.
            float dist = (r.x - l.x) - (draggablePanel.clipSoftness.x * 2);
            int count = Mathf.FloorToInt(dist / itemsGrid.cellWidth);
            
            itemsGrid.maxPerLine = count;
            itemsGrid.Reposition();

            Vector3 p = itemsGrid.transform.localPosition;
            // Centres the grid by shifting it left by half a full row: 7 columns of 100 gives x =
            // -350.
            p.x = -(itemsGrid.maxPerLine * itemsGrid.cellWidth) * 0.5f;
            itemsGrid.transform.localPosition = p;
        }
    }

    // When the right panel is clicked we should switch panels
    private void OnRightPanelClick()
    {
        // Private and not called inside the class, so this is reached by name through Unity's
        // SendMessage-style dispatch; either panel click flips the view.
        int newState = m_CurrentState == TUIInventoryState.Right ? (int)TUIInventoryState.Left : (int)TUIInventoryState.Right;
        SwitchState((TUIInventoryState)newState, false);
    }

    // When the left panel is clicked we should switch panels
    private void OnLeftPanelClick()
    {
        int newState = m_CurrentState == TUIInventoryState.Right ? (int)TUIInventoryState.Left : (int)TUIInventoryState.Right;
        SwitchState((TUIInventoryState)newState, false);
    }

    // When an item is clicked, switch to show the right panel
    private void OnInventoryItemClicked(GameObject obj)
    {
        // Only switches from Left to Right; a click while in the Right view does nothing.
        if (m_CurrentState == TUIInventoryState.Left)
        {
            SwitchState(TUIInventoryState.Right, false);
        }
    }

    // Switch to show either the left or right panel
    private void SwitchState(TUIInventoryState st, bool instant)
    {
        m_CurrentState = st;

        // Left moves this object to rightGoal and Right moves it to leftGoal; only z is kept from
        // the current local position.
        Vector3 goal = transform.parent.InverseTransformPoint(st == TUIInventoryState.Left ? rightGoal.position : leftGoal.position);
        goal.z = transform.localPosition.z;

        if (instant)
        {
            // Rewinds any existing tween before placing the object directly.
            if (mStateTween)
            {
                mStateTween.ResetToBeginning();
            }
            transform.localPosition = goal;
        }
        else
        {
            // The tween component is created once with zero duration and then reused. Starting
            // from the current local position lets a switch made mid-slide continue from where the
            // object is.
            if (mStateTween == null) mStateTween = UITweener.Begin<TweenPosition>(gameObject, 0.0f);
            mStateTween.from = transform.localPosition;
            mStateTween.to = goal;
            mStateTween.method = UITweener.Method.EaseInOut;
            mStateTween.duration = 0.5f;
            mStateTween.ResetToBeginning();
            mStateTween.Play(true);
        }

        if (leftNavigationButton)
        {
            Vector3 s = leftNavigationButton.transform.localScale;
            // Forces the sign of the x scale instead of flipping it, so repeated calls agree: in
            // Left, 1 becomes -1 and -1 stays -1; in Right both become positive.
            s.x = (st == TUIInventoryState.Left) ? ((s.x > 0) ? -s.x : s.x) : ((s.x < 0) ? -s.x : s.x );
            leftNavigationButton.transform.localScale = s;
        }

        if (rightNavigationButton)
        {
            Vector3 s = rightNavigationButton.transform.localScale;
            s.x = (st == TUIInventoryState.Left) ? ((s.x > 0) ? -s.x : s.x) : ((s.x < 0) ? -s.x : s.x);
            rightNavigationButton.transform.localScale = s;
        }
    }
}
