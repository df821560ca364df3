using UnityEngine;

/// <summary>
/// Attached to a game object containing a UIPanel, this script will make the broders of the pannel adjustable to Two Points, so you can have a draggable panel
/// which scrollable boarders their size always following the two provided points, 
/// meant to work with TUUIDragPanelContents, TUUIDraggablePanel
/// </summary>


[ExecuteInEditMode]
public class TUUIStretchClipping : MonoBehaviour
{
	public Transform    anchorX1;
	public Transform    anchorX2;
    public bool         skipDragReposition;

    protected Vector2   lastScreenSize;
	// When this is true then this object will only update itself on screen resize events
	// If false this object will update each update.
	// Basically turn this on when you are nesting objects together
    public bool     onlyOnResize = true;
	// How many updates an object will perform on resize before turning itself off
	// This should only need to be 1 or maybe 2.  Don't set it higher than that because it only potentially needs 
	// to update on screen size changing which is a one time
	public int resizeUpdates = 5;
	protected int m_nResizeUpdatesLeft = 5;

	protected void Update()
	{
		if (onlyOnResize)
		{
			if (lastScreenSize.x != Screen.width || lastScreenSize.y != Screen.height)
			{
				// The panel is disabled during resize frames and re-enabled on the last one,
				// because enabling it recalculates its clip region.
				m_nResizeUpdatesLeft = resizeUpdates;
				// Turn off UIPanel while it is recalcing size
				UIPanel panel = gameObject.GetComponent<UIPanel>();
				if (panel != null)
				{
					panel.enabled = false;
				}
			}
			else if (m_nResizeUpdatesLeft <= 0)
			{
				return ;
			}
			
			// With resizeUpdates 5 a resize is handled over five frames, the panel returning on
			// the fifth.
			m_nResizeUpdatesLeft--;
			
			// If the last update, make sure the UIPanel is turned back on
			// UIPanels get their clip regions recalculated on Enable()
			UIPanel panel2 = gameObject.GetComponent<UIPanel>();
			if (m_nResizeUpdatesLeft <= 0 && panel2 != null)
			{
				panel2.enabled = true;
			}
		}
		
        lastScreenSize.Set(Screen.width, Screen.height);
		
		// Early out if we are missing a parameter
		if (anchorX1 != null && anchorX2 != null)
		{
            Resize();
        }
    }

	private void Resize()
	{
		if (anchorX1 != null && anchorX2 != null)
		{
	        // Find the center point between the two anchors, if the object should be centered
			Vector3 center = anchorX1.transform.position + (anchorX2.transform.position - anchorX1.transform.position) * 0.5f;
	        // The panel is centred between the anchors so a clip region at offset 0,0 spans both.
	        transform.position = center; 
			
	        UIPanel panel = gameObject.GetComponent<UIPanel>();		        
	        if (panel != null)
			{
				Vector4 currentClipRegion = panel.baseClipRegion;
				
				// The position of the two anchors are relative to the outside world so we need
				// to make them local to the clip panel in order to set the clipping region properly
				Vector3 a1Pos = transform.InverseTransformPoint(anchorX1.transform.position);
				Vector3 a2Pos = transform.InverseTransformPoint(anchorX2.transform.position);
					
				// Only width follows the anchors; height keeps its current value, and a reversed
				// anchor order gives a negative width.
				panel.baseClipRegion = new Vector4(0, 0, a2Pos.x - a1Pos.x, currentClipRegion.w);
				panel.Refresh();
			}

			
	        UIScrollView scrollView = gameObject.GetComponent<UIScrollView>();
			if (scrollView != null && !skipDragReposition)
			{
				// The scroll position is reset after clipping changes so content is not left
				// offset past the new bounds.
				scrollView.SetDragAmount(0, 0, false);
			}
	    }

		
	}
}
