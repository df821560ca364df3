using System;

namespace WelreLia
{
  /// <summary>
  /// Has one member, None, with value 811859969, so default(BotTintId) is not None.
  /// </summary>
  public enum BotTintId : Int32
  {
    None = 811859969,
  }
}
