/*
 * Gives each of 28 animations a fixed Int32 value, numbered consecutively from 811466753 (Idle) to
 * 811466780 (Immobilize01).
 */
using System;

namespace WelreLia
{
  public enum Animation : Int32
  {
    Idle = 811466753,
    Active = 811466754,
    BuffetMelee01 = 811466755,
    Spawn = 811466756,
    SpawnIdle = 811466757,
    Death01 = 811466758,
    CaptureGreen = 811466759,
    CaptureRed = 811466760,
    LoseGreen = 811466761,
    LoseRed = 811466762,
    /// <summary>
    /// Empty is an ordinary named value, 811466763, and not zero, so default(Animation) matches no
    /// member.
    /// </summary>
    Empty = 811466763,
    Enter = 811466764,
    Exit = 811466765,
    BuffetRanged01 = 811466766,
    BuffetMelee02 = 811466767,
    BuffetMelee03 = 811466768,
    BuffetRanged02 = 811466769,
    BuffetRanged03 = 811466770,
    BuffetMelee04 = 811466771,
    BuffetMeleeSpecial01 = 811466772,
    BuffetMeleeSpecial02 = 811466773,
    BuffetRanged04 = 811466774,
    BuffetRangedSpecial01 = 811466775,
    BuffetRangedSpecial02 = 811466776,
    BuffetRangedLooping01 = 811466777,
    Death02 = 811466778,
    Stun01 = 811466779,
    Immobilize01 = 811466780,
  }
}
