// Stand-in for the NGUI toolkit: UIInput, a text field shown through a child label. The value is
// kept (and validated as typed), the label shows it or the default text, selecting the field goes
// through UICamera.selectedObject, and changes and submits fire onChange and onSubmit with
// UIInput.current set while they run. Typed text is read from Input.inputString while selected.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIInput : MonoBehaviour
{
    public enum Validation
    {
        None,
        Integer,
        Float,
        Alphanumeric,
        Username,
        Name,
    }

    public delegate char OnValidate(string text, int charIndex, char addedChar);

    /// <summary>The input whose change or submit is being reported.</summary>
    public static UIInput current;

    /// <summary>The input that has the focus.</summary>
    public static UIInput selection;

    public UILabel label;
    public Validation validation = Validation.None;
    public int characterLimit = 0;
    public Color activeTextColor = Color.white;
    public OnValidate onValidate;
    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] protected string mValue;

    private string mDefaultText = string.Empty;
    private Color mDefaultColor = Color.white;
    protected bool mDoInit = true;
    protected int mSelectionStart = 0;
    protected int mSelectionEnd = 0;
    protected int mDrawStart = 0;

    public string defaultText
    {
        get { return mDefaultText; }
        set
        {
            if (mDoInit) Init();
            mDefaultText = value;
            UpdateLabel();
        }
    }

    public string value
    {
        get
        {
            if (mDoInit) Init();
            return mValue ?? string.Empty;
        }
        // Unlike NGUI, which runs an assigned value through the validation and character limit,
        // this stub stores it as given, so only typed text is validated.
        set
        {
            if (mDoInit) Init();
            mDrawStart = 0;
            if (value == null) value = string.Empty;
            if (this.value == value) return;
            mValue = value;
            if (isSelected)
            {
                mSelectionStart = value.Length;
                mSelectionEnd = mSelectionStart;
            }
            UpdateLabel();
            ExecuteOnChange();
        }
    }

    public bool isSelected
    {
        get { return selection == this; }
        set
        {
            if (!value)
            {
                if (isSelected) UICamera.selectedObject = null;
            }
            else UICamera.selectedObject = gameObject;
        }
    }

    protected void Init()
    {
        if (!mDoInit) return;
        mDoInit = false;
        if (label == null) label = GetComponentInChildren<UILabel>();
        if (label != null)
        {
            mDefaultText = label.text;
            mDefaultColor = label.color;
        }
    }

    private void Start()
    {
        if (mDoInit) Init();
        UpdateLabel();
    }

    protected virtual void OnSelect(bool isSelected)
    {
        if (isSelected) OnSelectEvent();
        else OnDeselectEvent();
    }

    protected virtual void OnSelectEvent()
    {
        selection = this;
        if (mDoInit) Init();
        if (label != null && NGUITools.GetActive(this))
        {
            label.color = activeTextColor;
            mSelectionStart = 0;
            mSelectionEnd = string.IsNullOrEmpty(mValue) ? 0 : mValue.Length;
            mDrawStart = 0;
            UpdateLabel();
        }
    }

    private void OnDeselectEvent()
    {
        if (mDoInit) Init();
        if (selection == this) selection = null;
        UpdateLabel();
    }

    /// <summary>Shows the value on the label, or the default text when the value is empty and the field has no focus.</summary>
    protected void UpdateLabel()
    {
        // Unlike NGUI, this stub always shows the whole value, with no caret, no password masking
        // and no scrolling from mDrawStart.
        if (label == null) return;
        if (mDoInit) Init();
        bool selected = isSelected;
        string full = mValue ?? string.Empty;
        bool isEmpty = full.Length == 0;
        label.color = (isEmpty && !selected) ? mDefaultColor : activeTextColor;
        label.text = isEmpty ? (selected ? string.Empty : mDefaultText) : full;
    }

    protected void ExecuteOnChange()
    {
        if (current != null || !EventDelegate.IsValid(onChange)) return;
        current = this;
        try
        {
            EventDelegate.Execute(onChange);
        }
        finally
        {
            current = null;
        }
    }

    /// <summary>Reports the value to onSubmit.</summary>
    public void Submit()
    {
        // Unlike NGUI's Submit, this stub saves nothing to PlayerPrefs and reports the value even
        // when the input is inactive.
        if (current != null) return;
        current = this;
        try
        {
            EventDelegate.Execute(onSubmit);
        }
        finally
        {
            current = null;
        }
    }

    protected string GetLeftText()
    {
        string v = mValue ?? string.Empty;
        int min = Mathf.Clamp(Mathf.Min(mSelectionStart, mSelectionEnd), 0, v.Length);
        return v.Substring(0, min);
    }

    protected string GetRightText()
    {
        string v = mValue ?? string.Empty;
        int max = Mathf.Clamp(Mathf.Max(mSelectionStart, mSelectionEnd), 0, v.Length);
        return v.Substring(max);
    }

    /// <summary>Replaces the selection with the text (validated, within the character limit).</summary>
    private void Insert(string text)
    {
        string left = GetLeftText();
        string right = GetRightText();
        StringBuilder sb = new StringBuilder(left.Length + right.Length + text.Length);
        sb.Append(left);
        for (int i = 0; i < text.Length; ++i)
        {
            if (characterLimit > 0 && sb.Length + right.Length >= characterLimit) break;
            char ch = text[i];
            if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
            else if (validation != Validation.None) ch = Validate(sb.ToString(), sb.Length, ch);
            if (ch != 0) sb.Append(ch);
        }
        mSelectionStart = sb.Length;
        mSelectionEnd = mSelectionStart;
        sb.Append(right);
        mValue = sb.ToString();
        UpdateLabel();
        ExecuteOnChange();
    }

    /// <summary>The character as the validation allows it at that place, or 0 to drop it.</summary>
    protected char Validate(string text, int pos, char ch)
    {
        switch (validation)
        {
            case Validation.Integer:
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                return (char)0;
            case Validation.Float:
                if (ch >= '0' && ch <= '9') return ch;
                if (ch == '-' && pos == 0 && !text.Contains("-")) return ch;
                if (ch == '.' && !text.Contains(".")) return ch;
                return (char)0;
            case Validation.Alphanumeric:
                return char.IsLetterOrDigit(ch) && ch < 128 ? ch : (char)0;
            case Validation.Username:
                if (ch >= 'A' && ch <= 'Z') return (char)(ch - 'A' + 'a');
                if ((ch >= 'a' && ch <= 'z') || (ch >= '0' && ch <= '9')) return ch;
                return (char)0;
            case Validation.Name:
                {
                    char prev = pos > 0 ? text[pos - 1] : ' ';
                    if (char.IsLetter(ch))
                        return prev == ' ' ? char.ToUpperInvariant(ch) : char.ToLowerInvariant(ch);
                    if (ch == ' ' && prev != ' ' && pos > 0) return ch;
                    if (ch == '\'' && prev != ' ' && prev != '\'' && !text.Contains("'")) return ch;
                    return (char)0;
                }
        }
        return ch;
    }

    /// <summary>While selected, takes the typed characters: Enter submits, Backspace deletes.</summary>
    private void Update()
    {
        // NGUI handles Enter, Backspace, the arrow keys and the clipboard through key events. This
        // stub reads Enter and Backspace from Input.inputString, so the caret cannot be moved and
        // there is no copy or paste.
        if (!isSelected) return;
        string typed = Input.inputString;
        if (string.IsNullOrEmpty(typed)) return;
        for (int i = 0; i < typed.Length; ++i)
        {
            char ch = typed[i];
            if (ch == '\n' || ch == '\r')
            {
                Submit();
                continue;
            }
            if (ch == '\b')
            {
                if (mSelectionStart == mSelectionEnd && mSelectionStart > 0) --mSelectionStart;
                Insert(string.Empty);
                continue;
            }
            if (ch >= ' ') Insert(ch.ToString());
        }
    }
}
