/*
 * Supplies linear float interpolation to TUUITweenParam; factor 0.25 between 0 and 8 gives 2.
 */
using UnityEngine;

public class TUUITweenFloatParam : TUUITweenParam<float>
{
    protected override float GetNewValue(float factor, bool isFinished)
    {
        float newValue = from * (1f - factor) + to * factor;

        return newValue;
    }
}
