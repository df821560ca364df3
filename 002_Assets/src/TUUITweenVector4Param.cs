/*
 * Interpolates a Vector4 property component-wise for TUUITweenParam and logs each computed value
 * to the console.
 */
using UnityEngine;

public class TUUITweenVector4Param : TUUITweenParam<Vector4>
{
    protected override Vector4 GetNewValue(float factor, bool isFinished)
    {
        Vector4 newValue = from * (1f - factor) + to * factor;

        Debug.Log("newValue: " + newValue);

        return newValue;
    }
}
