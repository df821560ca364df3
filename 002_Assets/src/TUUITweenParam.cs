/*
 * Generic tween that drives a public property, named by a string, on any component through
 * reflection; subclasses only supply the interpolation in GetNewValue. Begin checks that the
 * property exists, records its current value as from and the target as to, and then the base
 * tweener calls OnUpdate to write each interpolated value.
 */
using UnityEngine;
using System;
using System.Reflection;

public abstract class TUUITweenParam<T> : UITweener
{
    public string paramName;
    public Component paramComponent;

    public T from;
    public T to;

    System.Reflection.PropertyInfo _propertyInfo;

    protected abstract T GetNewValue(float factor, bool isFinished);

    protected override void OnUpdate(float factor, bool isFinished)
    {
        if (paramComponent != null)
        {
            // The PropertyInfo is looked up once and cached; an unknown paramName leaves it null,
            // so updates set nothing.
            if (_propertyInfo == null)
            {
                Type t = paramComponent.GetType();
                _propertyInfo = t.GetProperty(paramName);
            }

            if (_propertyInfo != null)
            {
                T newValue = GetNewValue(factor, isFinished);
                _propertyInfo.SetValue(paramComponent, newValue, null);
            }
        }
    }

    static public U Begin<U>(GameObject go, float duration, Component targetComponent, string paramName, T newValue)
        where U : TUUITweenParam<T>
    {
        if (targetComponent != null)
        {
            Type t = targetComponent.GetType();
            PropertyInfo pInfo = t.GetProperty(paramName);

            if (pInfo != null)
            {
                var comp = UITweener.Begin<U>(go, duration);

                comp.paramComponent = targetComponent;
                comp.paramName = paramName;
                ((TUUITweenParam<T>)comp)._propertyInfo = pInfo;
                // from is read from the live property; the cast throws if the property's type is
                // not T.
                comp.from = (T)pInfo.GetValue(targetComponent, null);
                comp.to = newValue;

                if (duration <= 0f)
                {
                    comp.Sample(1f, true);
                    comp.enabled = false;
                }
                return comp;
            }
        }
        // A null target, or no property by that name, returns null without adding a tween.
        return null;
    }

}
