// Stand-in for the NGUI toolkit: UIDrawCall, one batch a panel draws. The stand-in draws nothing, so
// the list of active draw calls stays empty; the clipping modes are the panels' setting.
using UnityEngine;

public class UIDrawCall : MonoBehaviour
{
    public enum Clipping
    {
        None = 0,
        SoftClip = 3,
        ConstrainButDontClip = 4,
        TextureMask = 5,
    }

    public static BetterList<UIDrawCall> activeList = new BetterList<UIDrawCall>();

    public UIPanel panel;
    private int renderQueue;

    public int finalRenderQueue { get { return renderQueue; } }
}
