/// <summary>
/// Position tween that can start from the object's current local position, copied into from while
/// mTrans is unset, and can snap back to its start through ResetToStart.
/// </summary>
public class TUUITweenPosition : TweenPosition
{
    public bool fromCurrentPosition;
    public float baseDelay;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (mTrans == null && fromCurrentPosition)
        {
            this.from = transform.localPosition;
        }
        base.OnUpdate(factor, isFinished);
    }

    public void ResetToStart()
    {
        this.tweenFactor = 0f;
        Sample(this.tweenFactor, false);
    }
}
