using System;

namespace WelreLia
{
  /// <summary>
  /// Holds one page template, Default, whose value is 807141377 rather than zero.
  /// </summary>
  public enum BotStatPageTemplate : Int32
  {
    Default = 807141377,
  }
}
