using UnityEngine;

/// <summary>
/// The results screen (the scoreboard). The HUD and the end-of-game screens tell it in which mode
/// to show: live while the scoreboard key is held, or the final results.
/// </summary>
public class UIResultScreen : MonoBehaviour
{
    public enum ResultScreenMode
    {
        LiveEnabled,
        LiveDisabled,
        ResultsMode
    }

    private static ResultScreenMode s_mode = ResultScreenMode.LiveDisabled;

    public static void SetResultScreenMode(ResultScreenMode mode)
    {
        s_mode = mode;
    }
}
