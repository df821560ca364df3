/*
 * Extends the NGUI input field so that selecting it switches input handling to the chat context
 * and fires extra select and deselect callbacks. It adds insertion of text from code, running each
 * character through the same validation as typed input. It also controls whether focusing the
 * field highlights its existing text. That choice comes from two flags: a persistent one, and a
 * one-shot one that is cleared the first time it is read, which happens in OnSelectEvent.
 */
using UnityEngine;
using System.Text;
using System.Collections.Generic;

public class TUUIInput : UIInput
{
    private bool IgnoreHighlightInputOnce;
    private bool _IgnoreHighlightInput;
    /// <summary>
    /// Reading this property has a side effect: if the one-shot flag is set, it is cleared and true
    /// is returned, so it should be read only once per selection.
    /// </summary>
    private bool IgnoreHighlightInput { 
        get { if(IgnoreHighlightInputOnce)
            { IgnoreHighlightInputOnce = false; return true;}
            return _IgnoreHighlightInput;
        }
        set { _IgnoreHighlightInput = value; }
    }
    public List<EventDelegate> onSelect = new List<EventDelegate>();
    public List<EventDelegate> onDeselect = new List<EventDelegate>();

    /// <summary>
    /// Each select pushes the chat context and each deselect pops it, so the two calls must arrive
    /// in pairs or the input context stack drifts.
    /// </summary>
    protected override void OnSelect(bool isSelected)
    {
        base.OnSelect(isSelected);

        if(isSelected)
        {
            InputManager.PushContext(InputToAction.Context.Chat);
            EventDelegate.Execute(onSelect);
        }
        else
        {
            InputManager.PopContext(InputToAction.Context.Chat);
            EventDelegate.Execute(onDeselect);
        }
    }

    /// <summary>
    /// With bBeforeCaret true, the whole value is rebuilt from text alone and the caret goes to its
    /// end. Otherwise text goes between the text left and right of the caret, and the caret ends
    /// just after the inserted part.
    /// </summary>
    public void Insert(string text, bool bBeforeCaret)
    {
        if (bBeforeCaret)
        {
            // Validate the input
            StringBuilder sb = new StringBuilder(text.Length);
            for (int i = 0, imax = text.Length; i < imax; ++i)
            {
                if (characterLimit > 0 && sb.Length >= characterLimit) break;

                char ch = text[i];

                if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
                else if (validation != Validation.None) ch = Validate(sb.ToString(), sb.Length, ch);
                // A validator result of 0 drops the character instead of appending it.
                if (ch != 0) sb.Append(ch);
            }

            mSelectionStart = sb.Length;
            mSelectionEnd = mSelectionStart;
            mValue = sb.ToString();
            UpdateLabel();
            ExecuteOnChange();
        }
        else
        {
            string left = GetLeftText();
            string right = GetRightText();
            int rc = right.Length;

            StringBuilder sb = new StringBuilder(left.Length + right.Length + text.Length);
            sb.Append(left);

            // Validate the input
            for (int i = 0, imax = text.Length; i < imax; ++i)
            {
                // The limit reserves room for the right-hand text: with limit 10, left "abc" and
                // right "de", inserting stops once the builder holds 8 characters, giving 10 in
                // total.
                if (characterLimit > 0 && sb.Length + rc >= characterLimit) break;

                char ch = text[i];

                if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
                else if (validation != Validation.None) ch = Validate(sb.ToString(), sb.Length, ch);
                if (ch != 0) sb.Append(ch);
            }

            mSelectionStart = sb.Length;
            mSelectionEnd = mSelectionStart;

            // Right-hand characters are validated again at their new positions, but the character
            // limit does not cut them.
            for (int i = 0, imax = right.Length; i < imax; ++i)
            {
                char ch = right[i];
                if (onValidate != null) ch = onValidate(sb.ToString(), sb.Length, ch);
                else if (validation != Validation.None) ch = Validate(sb.ToString(), sb.Length, ch);
                if (ch != 0) sb.Append(ch);
            }

            mValue = sb.ToString();
            UpdateLabel();
            ExecuteOnChange();
        }
    }

    protected override void OnSelectEvent()
    {
        selection = this;

        if (mDoInit) Init();

        if (label != null && NGUITools.GetActive(this))
        {
            label.color = activeTextColor;
            Vector2 pos = (UICamera.current != null && UICamera.current.cachedCamera != null) ?
                UICamera.current.cachedCamera.WorldToScreenPoint(label.worldCorners[0]) : label.worldCorners[0];
            pos.y = Screen.height - pos.y;
            Input.imeCompositionMode = IMECompositionMode.On;
            Input.compositionCursorPos = pos;
            // When highlighting is ignored, start at the end so nothing is selected; otherwise the
            // whole text from 0 to its length is selected.
            mSelectionStart = IgnoreHighlightInput ? value.Length : 0;
            mSelectionEnd = string.IsNullOrEmpty(mValue) ? 0 : mValue.Length;
            mDrawStart = 0;
            UpdateLabel();
        }
    }

    public void SetHighlightInputOverride(bool value)
    {
        IgnoreHighlightInput = value;
    }
    public void SetHighlightInputOverrideOnce(bool value)
    {
        IgnoreHighlightInputOnce = value;
    }

    public void SetSelectionEnd()
    {
        mSelectionEnd = value.Length;
        mSelectionStart = mSelectionEnd;
        UpdateLabel();
    }
}
