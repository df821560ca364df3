/*
 * Each extension forwards its receiver unchanged to the UidUtils or CoreUtils.EnumerationUtils
 * method of the same name, so uids can be checked, named and printed in method syntax, whether
 * they are plain ints or enum-like structs.
 */
using System;

namespace WelreLia
{
    /// <summary>
    /// UidUtils called on the UID itself (botId.GetFullUidName(), objective.IsUidValid(),
    /// uid.IsUidInSection&lt;Bot&gt;(), botStatId.IntToHex()).
    /// </summary>
    public static class UidExtensions
    {
        public static bool IsUidValid<_e>(this _e uid) where _e : struct, IConvertible
        {
            return UidUtils.IsUidValid(uid);
        }

        /// <summary>
        /// The section comes only from the type argument and no parameter has that type, so it can
        /// never be inferred and must be written out, as in uid.IsUidInSection&lt;Bot&gt;().
        /// </summary>
        public static bool IsUidInSection<_e>(this int uid)
        {
            return UidUtils.IsUidInSection<_e>(uid);
        }

        public static string GetFullUidName(this int uid)
        {
            return UidUtils.GetFullUidName(uid);
        }

        public static string GetFullUidName<_e>(this _e uid) where _e : struct, IConvertible
        {
            return UidUtils.GetFullUidName(uid);
        }

        public static string IntToHex(this int uid)
        {
            return CoreUtils.EnumerationUtils.IntToHex(uid);
        }

        public static string IntToHex<_e>(this _e uid) where _e : struct, IConvertible
        {
            return CoreUtils.EnumerationUtils.IntToHex(uid);
        }
    }
}
