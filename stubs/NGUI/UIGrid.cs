// Stand-in for the NGUI toolkit: UIGrid (children placed in fixed-size cells, row by row or column
// by column) and UITable (children placed in rows and columns sized to their widgets). Both order
// the children by name when sorted and skip inactive ones.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    public Arrangement arrangement = Arrangement.Horizontal;
    /// <summary>Cells on a line before the next line starts; 0 keeps everything on one line.</summary>
    public int maxPerLine = 0;
    public float cellWidth = 200f;
    public float cellHeight = 200f;
    public bool sorted = false;
    public bool hideInactive = true;
    /// <summary>Set to have the grid placed again on its next update.</summary>
    public bool repositionNow = false;

    private bool mStarted;

    private void Start()
    {
        mStarted = true;
        Reposition();
    }

    private void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>The children taking part: the active ones (all when hideInactive is off), by name when sorted.</summary>
    internal static List<Transform> GetChildList(Transform parent, bool hideInactive, bool sorted)
    {
        List<Transform> children = new List<Transform>();
        for (int i = 0; i < parent.childCount; ++i)
        {
            Transform t = parent.GetChild(i);
            if (!hideInactive || (t != null && t.gameObject.activeSelf)) children.Add(t);
        }
        if (sorted) children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
        return children;
    }

    /// <summary>Places the children: the first at the grid's origin, the next ones a cell further right
    /// (or down), starting a new line after maxPerLine.</summary>
    public virtual void Reposition()
    {
        if (!mStarted && Application.isPlaying)
        {
            repositionNow = true;
            return;
        }
        List<Transform> children = GetChildList(transform, hideInactive, sorted);
        int x = 0;
        int y = 0;
        for (int i = 0; i < children.Count; ++i)
        {
            Transform t = children[i];
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal) ?
                new Vector3(cellWidth * x, -cellHeight * y, depth) :
                new Vector3(cellWidth * y, -cellHeight * x, depth);
            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}

public class UITable : MonoBehaviour
{
    public enum Direction
    {
        Down,
        Up,
    }

    /// <summary>Columns before a new row starts; 0 keeps everything on one row.</summary>
    public int columns = 0;
    public Direction direction = Direction.Down;
    public Vector2 padding = Vector2.zero;
    public bool sorted = false;
    public bool hideInactive = true;
    public bool repositionNow = false;

    /// <summary>The children the table places, in order.</summary>
    public List<Transform> children
    {
        get { return UIGrid.GetChildList(transform, hideInactive, sorted); }
    }

    private void Start()
    {
        Reposition();
    }

    private void LateUpdate()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>Places the children in rows and columns, each column as wide and each row as high as its
    /// biggest child (measured from the widgets under it), with padding around every child.</summary>
    public void Reposition()
    {
        List<Transform> children = this.children;
        int count = children.Count;
        if (count == 0) return;
        int cols = columns > 0 ? columns : count;
        int rows = (count + cols - 1) / cols;
        Bounds[] bounds = new Bounds[count];
        float[] colWidth = new float[cols];
        float[] rowHeight = new float[rows];
        for (int i = 0; i < count; ++i)
        {
            bounds[i] = NGUIMath.CalculateRelativeWidgetBounds(children[i]);
            Vector3 scale = children[i].localScale;
            Vector3 size = Vector3.Scale(bounds[i].size, scale);
            colWidth[i % cols] = Mathf.Max(colWidth[i % cols], size.x);
            rowHeight[i / cols] = Mathf.Max(rowHeight[i / cols], size.y);
        }
        float y = 0f;
        for (int r = 0; r < rows; ++r)
        {
            float x = 0f;
            for (int c = 0; c < cols; ++c)
            {
                int i = r * cols + c;
                if (i >= count) break;
                Transform t = children[i];
                Bounds b = bounds[i];
                Vector3 scale = t.localScale;
                Vector3 pos = t.localPosition;
                pos.x = x + padding.x - b.min.x * scale.x;
                if (direction == Direction.Down) pos.y = -(y + padding.y) - b.max.y * scale.y;
                else pos.y = y + padding.y - b.min.y * scale.y;
                t.localPosition = pos;
                x += colWidth[c] + padding.x * 2f;
            }
            y += rowHeight[r] + padding.y * 2f;
        }
    }
}
