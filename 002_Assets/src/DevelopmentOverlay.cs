/*
 * A debug overlay toggled by keypad plus. It draws right-aligned lines near the bottom right
 * corner: the build description, a status line and, in red, an error line. Setting StatusLabel or
 * ErrorLabel also writes the value to the client log.
 */
using UnityEngine;

public class DevelopmentOverlay : MonoBehaviour
{
    private bool isVisible;

    /// <summary>
    /// Static, so every overlay instance uses the same key.
    /// </summary>
    private static KeyCode toggleKey = KeyCode.KeypadPlus;

    private BuildData clientBuildData;

    /// <summary>
    /// These starting positions are placeholders. OnGUI resets each rect every frame relative to
    /// the screen's bottom right.
    /// </summary>
    private Rect statusLabelRect = new Rect(10f, 25f, 400f, 20f);

    private string statusLabel = string.Empty;

    private Rect errorLabelRect = new Rect(10f, 35f, 400f, 20f);

    private string errorLabel = string.Empty;

    private Rect buildLabelRect = new Rect(10f, 10f, 400f, 20f);

    public string StatusLabel
    {
        get
        {
            return statusLabel;
        }
        set
        {
            statusLabel = value;
            Logging.Logger.Info(GameEngineLog.CLIENT, "Status: " + value);
        }
    }

    public string ErrorLabel
    {
        get
        {
            return errorLabel;
        }
        set
        {
            errorLabel = value;
            Logging.Logger.Error(GameEngineLog.CLIENT, value);
        }
    }

    private void Start()
    {
        // Read once; if ClientApplication has no build data at that point, the build line is never
        // drawn.
        clientBuildData = ClientApplication.instance.ClientBuildData;
    }

    private void Update()
    {
        if (Input.GetKeyDown(toggleKey))
        {
            isVisible = !isVisible;
        }
    }

    private void OnGUI()
    {
        if (isVisible)
        {
            // The label alignment of the shared GUI skin is saved here and restored at the end, so
            // other OnGUI code is not affected.
            TextAnchor alignment = GUI.skin.label.alignment;
            GUI.skin.label.alignment = TextAnchor.UpperRight;
            if (clientBuildData != null)
            {
                // Rows stack upward, 400 px wide and 10 px from the right edge: build 20 px above
                // the bottom, status 40 px, error 60 px.
                buildLabelRect.Set(Screen.width - 410, Screen.height - 20, 400f, 20f);
                GUI.Label(buildLabelRect, $"Build {clientBuildData.GetNumDescNameDateTime()}");
            }
            if (StatusLabel.Length != 0)
            {
                statusLabelRect.Set(Screen.width - 410, Screen.height - 40, 400f, 20f);
                GUI.Label(statusLabelRect, StatusLabel);
            }
            if (ErrorLabel.Length != 0)
            {
                errorLabelRect.Set(Screen.width - 410, Screen.height - 60, 400f, 20f);
                Color contentColor = GUI.contentColor;
                GUI.contentColor = Color.red;
                GUI.Label(errorLabelRect, ErrorLabel);
                // Restores the previous color so the red does not carry over to later GUI drawing.
                GUI.contentColor = contentColor;
            }
            GUI.skin.label.alignment = alignment;
        }
    }
}
