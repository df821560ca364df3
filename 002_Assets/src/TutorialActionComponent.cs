/*
 * Base for tutorial steps that perform actions; DoActions does nothing by default.
 */
using UnityEngine;

public abstract class TutorialActionComponent : TutorialComponent
{
    public virtual void DoActions(GameObject player, params object[] data)
    {
    }
}
