/*
 * Fits dataString into a label, redoing the work only when the text changes or, for single-line
 * labels, when the widget width changes. Labels allowing fewer than two lines use
 * CheckTruncationSimple, which cuts characters until the printed text plus "..." fits the width.
 * Other labels use CheckTruncation, which keeps the first maxLineCount wrapped lines and ends the
 * last one with an ellipsis and a colored see-more text.
 */
using System;
using UnityEngine;

public class TUUITruncateLabel : MonoBehaviour
{
    public string dataString = string.Empty;

    public UILabel labelComponent;
    public TextID seeMore;

    public int maxNameWidth;
    public UIWidget spaceAvailableWidget;

    private string lastText = string.Empty;
    private int lastWidth;
    private string ellipsis = "... ";

    public void CheckTruncation()
    {
        // Setting the text first makes processedText hold the wrapped result that the split below
        // reads.
        labelComponent.text = dataString;
        int lines = labelComponent.maxLineCount;
        string seeMoreStr = TextManager.Text(this.seeMore);
        int seeMoreLength = this.ellipsis.Length + seeMoreStr.Length;
        string allText = labelComponent.processedText;
        string[] sentences = allText.Split(new char[]
        {
            '\n'
        });
        string newText = string.Empty;
        // Truncation runs only when the wrapped text has at least maxLineCount lines; otherwise
        // the label keeps showing the full dataString.
        if (sentences.Length > lines - 1)
        {
            for (int i = 0; i < lines; i++)
            {
                string sentence = sentences[i];
                if (i == lines - 1)
                {
                    string modifiedSentence = string.Empty;
                    // Removes as many characters as the ellipsis plus "see more" take; a last line
                    // shorter than that is emptied.
                    sentence = sentence.Substring(0, Math.Max(0, sentence.Length - seeMoreLength));
                    string[] words = sentence.Split(new char[]
                    {
                        ' '
                    });
                    // Rebuilds the shortened line without its last word, which may have been cut
                    // partway; for example, "one two thre" becomes "one two".
                    for (int j = 0; j < words.Length - 1; j++)
                    {
                        if (j == words.Length - 2)
                        {
                            modifiedSentence += words[j];
                        }
                        else
                        {
                            modifiedSentence = modifiedSentence + words[j] + " ";
                        }
                    }
                    // [FFA200] and [-] are label color tags that wrap the see-more text.
                    modifiedSentence = modifiedSentence + this.ellipsis + "[FFA200]" + seeMoreStr + "[-]";
                    sentence = modifiedSentence;
                }
                newText = newText + sentence + "\n";
            }
            labelComponent.text = newText;
        }
    }

    public void CheckTruncationSimple()
    {
        string consideredString = dataString;
        labelComponent.text = consideredString;
        // Loads this label's settings into the shared text state, so the size calculations below
        // measure with its font.
        labelComponent.UpdateNGUIText();


        float nowSentenceWidth = NGUIText.CalculatePrintedSize(consideredString).x;
        float ellipsisWidth = NGUIText.CalculatePrintedSize("...").x;

        if (nowSentenceWidth > spaceAvailableWidget.width)
        {
            // Loop newString until it's within width.
            for (int i = consideredString.Length; i > 0; --i)
            {
                // Each pass drops one character and compares the width of the shorter text plus
                // the ellipsis; if nothing fits, the loop ends with an empty string and no
                // ellipsis.
                consideredString = consideredString.Substring(0, consideredString.Length - 1);
                nowSentenceWidth = NGUIText.CalculatePrintedSize(consideredString).x + ellipsisWidth;
                if (nowSentenceWidth < spaceAvailableWidget.width)
                {
                    consideredString = consideredString + "...";
                    break;
                }
            }
        }

        labelComponent.text = consideredString;
    }


    private void Update()
    {
        if (labelComponent.maxLineCount < 2)
        {
            // Skips the work when neither the text nor the widget width has changed since the last
            // truncation.
            if ((dataString == lastText) && this.spaceAvailableWidget && (spaceAvailableWidget.width == lastWidth))
            {
                return;
            }

            CheckTruncationSimple();
            lastText = dataString;
            lastWidth = spaceAvailableWidget.width;
        }
        else
        {
            if (this.dataString == lastText)
            {
                return;
            }

            CheckTruncation();
            lastText = dataString;
        }
    }
}
