/*
 * Holds, for each bot class, a budget of points spread over six stat groups, in an editable asset.
 * GetValue maps each stat id onto the group value it shares. GetClass picks a class entry, falling
 * back to the Default entry.
 */
using System.Linq;
using talneria;
using UnityEngine;

namespace Game.Progression.Assets {
  [System.Serializable]
  public class BoostStatBotClassDefinition {
    [UID(typeof(WelreLia.BotClasses))] public WelreLia.BotClasses Type;

    public float Damage;
    public float Repairing;
    public float Defence;
    public float Regeneration;
    public float BotSpeed;
    public float Focus;

    public float GetValue(WelreLia.BotStatId statId)
    {
      // The three damage ids share Damage, and the three defensive ids share Defence. Any id not
      // listed returns 0.
      switch (statId)
      {
        case WelreLia.BotStatId.Physical:
        case WelreLia.BotStatId.Electrical:
        case WelreLia.BotStatId.Plasma:
          return Damage;
        case WelreLia.BotStatId.Spark:
        case WelreLia.BotStatId.Charge:
        case WelreLia.BotStatId.Resistance:
          return Defence;
        case WelreLia.BotStatId.Healing:
          return Repairing;
        case WelreLia.BotStatId.Regeneration:
          return Regeneration;
        case WelreLia.BotStatId.RobotSpeed:
          return BotSpeed;
        case WelreLia.BotStatId.Critical:
          return Focus;
      }

      return 0f;
    }

    public bool Verify() {
      // Only the sum is checked against 100, so negative fields can offset larger ones.
      return (Damage + Repairing + Defence + Regeneration + BotSpeed + Focus <= 100.0f);
    }
  }

  public class BoostStatBotClassDistribution : ScriptableObject {
    public BoostStatBotClassDefinition[] Mapping;

    public BoostStatBotClassDistribution() {
      
    }
    
    public BoostStatBotClassDefinition GetClass(WelreLia.BotClasses class_) {
      // The first entry with a matching Type wins when there are duplicates. The result is null if
      // neither the class nor Default is present.
      var foundClass = Mapping.FirstOrDefault(c => c.Type == class_);
      if (foundClass == null)
      {
        foundClass = Mapping.FirstOrDefault(d => d.Type == WelreLia.BotClasses.Default);
      }
      return foundClass;
    }
  }
}
