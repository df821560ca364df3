// Stand-in for the NGUI toolkit: UILabel, a text widget. The text, colours and size are kept; the
// wrapped text and printed size come from NGUIText's fixed-width measure.
using UnityEngine;

public class UILabel : UIWidget
{
    public enum Overflow
    {
        ShrinkContent,
        ClampContent,
        ResizeFreely,
        ResizeHeight,
    }

    [SerializeField] private string mText = string.Empty;
    [SerializeField] private int mFontSize = 16;
    [SerializeField] private Overflow mOverflow = Overflow.ShrinkContent;
    [SerializeField] private int mMaxLineCount = 0;
    [SerializeField] private Color mEffectColor = Color.black;

    private string mProcessedText;
    private Vector2 mPrintedSize;
    private bool mShouldBeProcessed = true;
    private int mProcessedWidth = -1;

    private bool needsProcessing { get { return mShouldBeProcessed || mProcessedWidth != mWidth; } }

    public string text
    {
        get { return mText; }
        set
        {
            if (value == null) value = string.Empty;
            if (mText == value) return;
            mText = value;
            MarkAsChanged();
            ProcessText();
        }
    }

    public int fontSize
    {
        get { return mFontSize; }
        set
        {
            value = Mathf.Clamp(value, 0, 256);
            if (mFontSize == value) return;
            mFontSize = value;
            MarkAsChanged();
            ProcessText();
        }
    }

    public Overflow overflowMethod
    {
        get { return mOverflow; }
        set
        {
            if (mOverflow == value) return;
            mOverflow = value;
            MarkAsChanged();
            ProcessText();
        }
    }

    public int maxLineCount
    {
        get { return mMaxLineCount; }
        set
        {
            if (mMaxLineCount == value) return;
            mMaxLineCount = Mathf.Max(value, 0);
            MarkAsChanged();
            ProcessText();
        }
    }

    public Color effectColor
    {
        get { return mEffectColor; }
        set { if (mEffectColor != value) { mEffectColor = value; mChanged = true; } }
    }

    /// <summary>The text as it would be printed: wrapped to the label's width (unless it resizes freely).</summary>
    public string processedText
    {
        get
        {
            if (needsProcessing) ProcessText();
            return mProcessedText;
        }
    }

    public Vector2 printedSize
    {
        get
        {
            if (needsProcessing) ProcessText();
            return mPrintedSize;
        }
    }

    public override void MarkAsChanged()
    {
        mShouldBeProcessed = true;
        base.MarkAsChanged();
    }

    /// <summary>Loads this label's settings into NGUIText, for measuring.</summary>
    public void UpdateNGUIText()
    {
        NGUIText.fontSize = mFontSize;
        NGUIText.rectWidth = (mOverflow == Overflow.ResizeFreely) ? 1000000 : mWidth;
        NGUIText.maxLines = mMaxLineCount;
    }

    /// <summary>Wraps the text and, for the resizing overflow methods, fits the widget to it.</summary>
    public void ProcessText()
    {
        UpdateNGUIText();
        string wrapped;
        NGUIText.WrapText(mText, out wrapped);
        mProcessedText = wrapped;
        mPrintedSize = NGUIText.CalculatePrintedSize(mProcessedText);
        mShouldBeProcessed = false;

        if (mOverflow == Overflow.ResizeFreely)
        {
            width = Mathf.RoundToInt(mPrintedSize.x);
            height = Mathf.RoundToInt(mPrintedSize.y);
        }
        else if (mOverflow == Overflow.ResizeHeight)
        {
            height = Mathf.RoundToInt(mPrintedSize.y);
        }
        mProcessedWidth = mWidth;
    }

    /// <summary>Makes the widget as big as its unwrapped text.</summary>
    public void AssumeNaturalSize()
    {
        UpdateNGUIText();
        NGUIText.rectWidth = 1000000;
        NGUIText.maxLines = 0;
        Vector2 size = NGUIText.CalculatePrintedSize(mText);
        width = Mathf.RoundToInt(size.x);
        height = Mathf.RoundToInt(size.y);
        mShouldBeProcessed = true;
    }

    public override void MakePixelPerfect()
    {
        ProcessText();
        base.MakePixelPerfect();
    }

    /// <summary>Shows the selection of the popup list that is firing its onChange (UIPopupList.current).</summary>
    public void SetCurrentSelection()
    {
        if (UIPopupList.current != null) text = UIPopupList.current.value;
    }
}
