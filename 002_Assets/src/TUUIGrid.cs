/*
 * Extends UIGrid so that the grid controls its own item count. Reposition destroys trailing
 * children or instantiates itemPrefab until the child count equals itemsCount, then lets the base
 * class lay them out. When m_bResizeable is set, CalculateMaxPerLine derives maxPerLine from the
 * panel width on each reposition and screen resize. Scroll view updates are deferred through
 * ScrollBarRoutine, which resets the position and scrollbars two end-of-frame waits later.
 */
using UnityEngine;

public class TUUIGrid : UIGrid
{
    /// <summary>
    /// Template for created items; when null, Reposition neither creates nor destroys children.
    /// </summary>
    public Transform itemPrefab;
    /// <summary>
    /// Name prefix for created items; when empty, the prefab's name is used.
    /// </summary>
    public string newItemName;
    public bool m_bResizeable;
    public UIPanel m_Panel;
    public bool ignoreScrollbarRefresh;
    /// <summary>
    /// Pads the item index to three digits in created names.
    /// </summary>
    public bool padZeroes;

    [SerializeField]
    [HideInInspector]
    private int _itemsCount = 0;
    /// <summary>
    /// Outside play mode a new value is only stored. In play mode it can clear every child, then
    /// relays out at once and flags a reposition, during which the child count is matched to the
    /// new value.
    /// </summary>
    public int itemsCount
    {
        get
        {
            return _itemsCount;
        }
        set
        {
            _itemsCount = value;

            if (Application.isPlaying)
            {
                if (clearOnSizeChange)
                {
                    Transform tempTransform = this.transform;
                    int i = tempTransform.childCount;
                    // Counts down from the last child so indices stay valid while children are
                    // destroyed immediately.
                    while (--i > -1)
                    {
                        Transform c = tempTransform.GetChild(i);
                        DestroyImmediate(c.gameObject);
                    }
                }
                ScreenSizeChanged();
                repositionNow = true;
            }

        }
    }
    public bool clearOnSizeChange;
    public bool hasAnchors
    { get { var attachee = this.GetComponent<UIWidget>(); return attachee != null && attachee.isAnchored; } }

    /// <summary>
    /// Local scale given to each created item.
    /// </summary>
    public Vector3 itemScale = Vector3.one;
    private UIScrollView scrollView;

    public override void Reposition()
    {
        ResetScrollView();

        if (itemPrefab != null)
        {
            Transform tempTransform = this.transform;
            // Extra children are removed from the end, so the first itemsCount children are kept;
            // for example, 8 children with itemsCount 5 destroy indices 7, 6 and 5.
            if (tempTransform.childCount > itemsCount)
            {
                int i = tempTransform.childCount;
                while (--i >= itemsCount)
                {
                    Transform c = tempTransform.GetChild(i);
                    DestroyImmediate(c.gameObject);
                }
            }
            else if (tempTransform.childCount < itemsCount)
            {
                int totalCount = tempTransform.childCount;
                for (int i = totalCount; i < itemsCount; i++)
                {
                    Transform newItem = itemPrefab.InstantiateWithPrefabLink<Transform>();

                    if (newItem != null)
                    {
                        // Only an item created at index 0 gets the depth increase, so when
                        // children already exist no new item receives it.
                        if (i == 0)
                        {
                            // Increase the depth of items to have the first item drawn at the front
                            UIWidget[] widgets = newItem.GetComponentsInChildren<UIWidget>(true);
                            foreach (var widget in widgets)
                            {
                                widget.depth += 20;
                                widget.Update();
                                widget.MarkAsChanged();
                            }
                        }

                        if (padZeroes)
                        {
                            // With prefix Slot and index 7, this gives Slot007 with padZeroes and
                            // Slot7 without it.
                            newItem.name = (string.IsNullOrEmpty(newItemName) ? itemPrefab.name : newItemName) + i.ToString("000");
                        }
                        else
                        {
                            newItem.name = (string.IsNullOrEmpty(newItemName) ? itemPrefab.name : newItemName) + i.ToString();
                        }
                        newItem.parent = this.transform;
                        newItem.localPosition = Vector3.zero;
                        newItem.localScale = itemScale;
                    }
                }
            }
        }

        // Recomputed before the base layout so the layout uses the current column count.
        if (m_bResizeable)
        {
            CalculateMaxPerLine();
        }

        // Starts a second deferred reset; both run two frame ends later.
        ResetScrollView();

        base.Reposition();
    }

    private void Awake()
    {
        // Screen resizes relayout the grid; OnDestroy removes this subscription.
        UICamera.onScreenResize += ScreenSizeChanged;

        if (m_Panel == null)
        {
            // Falls back to the nearest UIPanel above this object.
            m_Panel = gameObject.FindInParents<UIPanel>();
        }

        if (!scrollView && m_Panel)
        {
            scrollView = m_Panel.GetComponent<UIScrollView>();
        }
    }

    private void OnDestroy()
    {
        UICamera.onScreenResize -= ScreenSizeChanged;
    }

    private void ScreenSizeChanged()
    {
        if (m_bResizeable)
        {
            CalculateMaxPerLine();
        }


        base.Reposition();   // All the children's positions will be recalculated
        if (m_Panel != null && scrollView != null)
        {
            scrollView.ResetPosition(); // Reset position to align widgets in the scroll view
        }
    }

    private void ResetScrollView()
    {
        // Deferred resets start only when refresh is allowed and the object is active, because
        // coroutines cannot start on an inactive object.
        if (ignoreScrollbarRefresh) return;

        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(ScrollBarRoutine());
        }
    }

    private System.Collections.IEnumerator ScrollBarRoutine()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        if (m_Panel == null)
        {
            yield break;
        }

        if (scrollView == null)
        {
            // Looked up again if Awake did not find a scroll view.
            scrollView = m_Panel.GetComponent<UIScrollView>();
        }

        if (scrollView)
        {
            scrollView.ResetPosition();
            scrollView.UpdateScrollbars(true);
        }
    }

    // Calculates the maximum items we can put per line and resizes the panel
    private void CalculateMaxPerLine()
    {
        if (m_Panel != null)
        {
            // The usable width excludes soft clip softness on both sides; for example, width 500
            // with softness 10 and cellWidth 100 gives (500 - 20) / 100 = 4.8, floored to 4
            // columns.
            float panelWidth = m_Panel.width;
            if (m_Panel.clipping == UIDrawCall.Clipping.SoftClip)
            {
                panelWidth -= m_Panel.clipSoftness.x * 2f;
            }

            int cols = Mathf.FloorToInt(panelWidth / cellWidth);
            // At least one column is kept, even when a cell is wider than the panel.
            if (cols <= 0)
            {
                cols = 1;
            }

            // The base layout runs here only when the column count changes.
            if (maxPerLine != cols)
            {
                maxPerLine = cols;
                base.Reposition();
            }
        }
    }
}
