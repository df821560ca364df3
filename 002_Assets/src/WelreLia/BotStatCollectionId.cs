/*
 * Names 64 stat collections with Int32 values 806092801 to 806092864, one per value and without
 * gaps. The numeric suffix of a name does not always match the value's offset from the base.
 */
using System;

namespace WelreLia
{
  public enum BotStatCollectionId : Int32
  {
    /// <summary>
    /// Up to Collection_047, value = 806092801 + suffix. For example, Collection_010 is 806092801 +
    /// 10 = 806092811.
    /// </summary>
    Collection_000 = 806092801,
    Collection_001 = 806092802,
    Collection_002 = 806092803,
    Collection_003 = 806092804,
    Collection_004 = 806092805,
    Collection_005 = 806092806,
    Collection_006 = 806092807,
    Collection_007 = 806092808,
    Collection_008 = 806092809,
    Collection_009 = 806092810,
    Collection_010 = 806092811,
    Collection_011 = 806092812,
    Collection_012 = 806092813,
    Collection_013 = 806092814,
    Collection_014 = 806092815,
    Collection_015 = 806092816,
    Collection_016 = 806092817,
    Collection_017 = 806092818,
    Collection_018 = 806092819,
    Collection_019 = 806092820,
    Collection_020 = 806092821,
    Collection_021 = 806092822,
    Collection_022 = 806092823,
    Collection_023 = 806092824,
    Collection_024 = 806092825,
    Collection_025 = 806092826,
    Collection_026 = 806092827,
    Collection_027 = 806092828,
    Collection_028 = 806092829,
    Collection_029 = 806092830,
    Collection_030 = 806092831,
    Collection_031 = 806092832,
    Collection_032 = 806092833,
    Collection_033 = 806092834,
    Collection_034 = 806092835,
    Collection_035 = 806092836,
    Collection_036 = 806092837,
    Collection_037 = 806092838,
    Collection_038 = 806092839,
    Collection_039 = 806092840,
    Collection_040 = 806092841,
    Collection_041 = 806092842,
    Collection_042 = 806092843,
    Collection_043 = 806092844,
    Collection_044 = 806092845,
    Collection_045 = 806092846,
    Collection_046 = 806092847,
    Collection_047 = 806092848,
    /// <summary>
    /// From here the suffixes are no longer in value order. Collection_048 is 806092850, not
    /// 806092849, because 806092849 belongs to Collection_050. Look up these members by name or
    /// value, not by adding the suffix to the base.
    /// </summary>
    Collection_050 = 806092849,
    Collection_048 = 806092850,
    Collection_054 = 806092851,
    Collection_052 = 806092852,
    Collection_051 = 806092853,
    Collection_049 = 806092854,
    Collection_053 = 806092855,
    Collection_055 = 806092856,
    Collection_056 = 806092857,
    Collection_058 = 806092858,
    Collection_057 = 806092859,
    Collection_059 = 806092860,
    Collection_060 = 806092861,
    Collection_061 = 806092862,
    Collection_062 = 806092863,
    Collection_063 = 806092864,
  }
}
