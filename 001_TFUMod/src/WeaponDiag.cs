/*
 * Scans weapon controllers when a logged exception names UpdateMuzzleAndWeaponDirection or
 * HandleSingleArmIK, and logs what each controller's aiming setup lacks. Seen filters and
 * throttles the exceptions. Look resolves the game's types and fields by reflection once, then
 * walks every controller. Problems builds one text per controller. Static state caches the
 * reflection handles, suppresses repeat reports, and turns the check off after any failure.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    /// <summary>Reports what is missing from the weapon controllers' arm and aiming setup when aiming errors come in.</summary>
    public static class WeaponDiag
    {
        /// <summary>
        /// Realtime before which matching exceptions are ignored.
        /// </summary>
        static float nextLook;
        /// <summary>
        /// Once set it stays set, and every later Seen call returns at once.
        /// </summary>
        static bool off;
        static int lines;

        /// <summary>Called for every exception held in the log: a weapon problem, when there is one to find.</summary>
        public static void Seen(string message, string stack, LogType type)
        {
            // Only exceptions go further, and only while the check is on; the message or stack
            // must also name one of the two aiming methods.
            if (off || type != LogType.Exception) return;
            if (!Has(message) && !Has(stack)) return;
            float now = Time.realtimeSinceStartup;
            // At most one scan per 30 seconds of real time, however many errors arrive.
            if (now < nextLook) return;
            nextLook = now + 30f;
            // HandleSingleArmIK becomes the label whenever either text contains it, even alongside
            // the other name; any exception from the scan disables the check for good.
            try { Look(Has(message + stack, "HandleSingleArmIK") ? "HandleSingleArmIK" : "UpdateMuzzleAndWeaponDirection"); }
            catch (Exception ex) { off = true; Log.Error("weapon aiming check", ex); }
        }

        private static bool Has(string s) { return s != null && (s.IndexOf("UpdateMuzzleAndWeaponDirection", StringComparison.Ordinal) >= 0 || s.IndexOf("HandleSingleArmIK", StringComparison.Ordinal) >= 0); }
        private static bool Has(string s, string what) { return s != null && s.IndexOf(what, StringComparison.Ordinal) >= 0; }

        /// <summary>
        /// True for a real null, or for a UnityEngine.Object that Unity's overloaded equality
        /// reports as null, such as a destroyed one.
        /// </summary>
        private static bool Gone(object o) { UnityEngine.Object u = o as UnityEngine.Object; return o == null || (object)u != null && u == null; }

        /// <summary>Logs the arm setup problems of every weapon controller; <paramref name="where"/> names the error that prompted the check.</summary>
        private static void Look(string where)
        {
            // Reflection handles are resolved only on the first scan.
            if (tWcc == null)
            {
                Assembly game = typeof(GameModePlayerStatus).Assembly;
                tWcc = game.GetType("WeaponControlClient"); tWc = game.GetType("WeaponControl"); tWo = game.GetType("WeaponObject");
                if (tWcc == null || tWc == null || tWo == null) { off = true; Log.Info("Weapon aiming check: the game's weapon classes weren't found - off"); return; }
                // Any field or property may come back null if absent; each later use checks for
                // that and skips its test.
                fWeapons = tWc.GetField("m_Weapons", All); fData = tWc.GetField("m_CurrentWeaponData", All); fDual = tWc.GetField("m_DualWeapons", All);
                fVehicle = tWc.GetField("m_GroundVehicleInterface", All); fIK = tWc.GetField("m_IKInfo", All); fTargeting = tWcc.GetField("m_PlayerTargeting", All);
                pIndex = tWc.GetProperty("m_CurrentWeaponIndex", All); fTargetA = tWo.GetField("m_TargetA", All); fTargetB = tWo.GetField("m_TargetB", All); fObj = tWo.GetField("m_GameObject", All);
            }
            foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(tWcc))
            {
                Component wcc = o as Component;
                if (wcc == null) continue;
                string bad = Problems(wcc);
                if (bad.Length == 0) continue;
                string key = where + "|" + bad;
                // Each label-plus-problem text is logged once, and no more than 20 reports are
                // written in the whole session.
                if (!told.Contains(key) && lines < 20) { told.Add(key); lines++;
                    object d = fData == null ? null : fData.GetValue(wcc); object ci = pIndex == null ? null : pIndex.GetValue(wcc, null);
                    Log.Info("Weapon aiming (" + where + "): " + wcc.gameObject.name + " on " + Application.loadedLevelName + ", weapon " + (Gone(d) ? "none" : ((UnityEngine.Object)d).name) + " (slot " + ci + ")" + (fDual == null || !(bool)fDual.GetValue(wcc) ? "" : ", dual") + ": " + bad); }
            }
        }

        /// <summary>What's wrong with this one, by the game's own checks; empty string if nothing.</summary>
        private static string Problems(Component wc)
        {
            var sb = new System.Text.StringBuilder();
            if (fTargeting != null && Gone(fTargeting.GetValue(wc))) sb.Append("no PlayerTargeting; ");
            if (fIK != null && fIK.GetValue(wc) == null) sb.Append("no IK info; ");
            object ci = pIndex == null ? null : pIndex.GetValue(wc, null);
            // A missing vehicle interface is reported only when the current slot index is 3.
            if (ci is int && (int) ci == 3 && fVehicle != null && Gone(fVehicle.GetValue(wc))) sb.Append("vehicle weapon slot but no vehicle interface; ");
            Array weapons = fWeapons == null ? null : fWeapons.GetValue(wc) as System.Array;
            // Without a weapon list the per-weapon checks can't run, so the text so far is
            // returned.
            if (weapons == null) { sb.Append("no weapon list; "); return sb.ToString(); }
            bool dual = fDual != null && (bool) fDual.GetValue(wc);
            if (weapons.Length < 2) sb.Append("weapon list has " + weapons.Length + " entries; ");
            // Only entries 0 and 1 are examined: both when dual, otherwise just 1. For example,
            // with three entries and no dual, only weapon[1] is checked.
            for (int j = dual ? 0 : 1; j < weapons.Length && j <= 1; j++)
            {
                object w = weapons.GetValue(j);
                if (w == null) { sb.Append("weapon[" + j + "] missing; "); continue; }
                object go = fObj == null ? null : fObj.GetValue(w);
                string name = Gone(go) ? "(no object)" : ((UnityEngine.GameObject) go).name;
                if (fTargetA != null && Gone(fTargetA.GetValue(w))) sb.Append("weapon[" + j + "] " + name + " has no TargetA; ");
                if (fTargetB != null && Gone(fTargetB.GetValue(w))) sb.Append("weapon[" + j + "] " + name + " has no TargetB; ");
            }
            // Each problem ends with "; ". An empty result means nothing was found, and Look skips
            // that controller.
            return sb.ToString();
        }

        private static System.Type tWcc, tWc, tWo;
        private static FieldInfo fWeapons, fData, fDual, fVehicle, fIK, fTargeting, fTargetA, fTargetB, fObj;
        private static System.Reflection.PropertyInfo pIndex;
        private const System.Reflection.BindingFlags All = System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic;
        /// <summary>
        /// Label-plus-problem keys already logged, kept for the whole session.
        /// </summary>
        private static readonly HashSet<string> told = new HashSet<string>();
    }
}
