/*
 * Holds the list of enabled VisualEffect instances, which add themselves in OnEnable and remove
 * themselves in OnDisable; Count reports the list size.
 */
using UnityEngine;
using System.Collections.Generic;
using Logging;

public class VisualEffectManager : RegistrySingleton<VisualEffectManager>
{
    private List<VisualEffect> effects = new List<VisualEffect>();

    /// <summary>
    /// A duplicate is logged but still appended, so it is listed and counted twice; each Remove
    /// drops one entry.
    /// </summary>
    public void AddVisualEffect(VisualEffect effect)
    {
        if (effects.Contains(effect))
        {
            Logger.Warning<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffectManager: VisualEffect is already added to the manager");
        }
        effects.Add(effect);
    }

    public void RemoveVisualEffect(VisualEffect effect)
    {
        if (!effects.Contains(effect))
        {
            Logger.Warning<GameLog>(GameLog.VISUAL_EFFECT, "VisualEffectManager: VisualEffect does not exist in the manager");
        }
        effects.Remove(effect);
    }

    public int Count
    {
        get
        {
            return effects.Count;
        }
    }
}
