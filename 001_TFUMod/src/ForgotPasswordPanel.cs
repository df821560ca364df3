/*
 * Runs a two-step password reset against the account server in an IMGUI window. Begin is a
 * coroutine run on some host MonoBehaviour: it asks reset_info whether email resets are on, and
 * only then creates or reuses the single persistent panel; otherwise it shows a notice. The stage
 * field drives OnGUI: at 0, Request posts the email to reset_request; at 1, Confirm checks the
 * code and new password locally before Save posts them to reset_confirm; 2 shows the outcome. busy
 * and message are inherited from AccountWindow, and busy is set around each post so the controls
 * are disabled and repeat clicks are ignored.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TFUMod
{
    // "Forgot my password": email a code, then choose a new password. Same screen shell as the sign in
    // one. Until mail is set up on the server it simply says so and tells them to ask an admin.
    public class ForgotPasswordPanel : AccountWindow
    {
        /// <summary>
        /// One panel for the whole session, kept across level loads so a second Begin reopens it
        /// rather than stacking another window.
        /// </summary>
        static ForgotPasswordPanel instance;

        string email = "", code = "", newPass = "", newPass2 = "";
        /// <summary>
        /// 0 = enter email, 1 = code and new password, 2 = finished message.
        /// </summary>
        int stage;
        /// <summary>
        /// Control names given to the text fields, so keyboard focus and tab order can find them by
        /// name.
        /// </summary>
        static readonly string[] emailFields = { "fp_email" };
        static readonly string[] codeFields = { "fp_code", "fp_new", "fp_new2" };

        // Find out first whether email resets are switched on.
        public static IEnumerator Begin(MonoBehaviour host)
        {
            Dictionary<string, string> f = null;
            string fail = null;
            WWWForm form = new WWWForm();
            form.AddField("ask", "1");
            yield return host.StartCoroutine(PostForm("/tfu/account/reset_info", form, (r, e) => { f = r; fail = e; }));

            // The panel is only offered when the server answers email=1; any other answer without
            // a failure falls to the contact-an-admin notice.
            if (fail == null && AccountClient.Of(f, "email") == "1")
            {
                if (instance == null)
                {
                    GameObject go = new GameObject("TFUForgotPassword");
                    UnityEngine.Object.DontDestroyOnLoad(go);
                    instance = go.AddComponent<ForgotPasswordPanel>();
                }
                // Reopening starts again at the email step with the code and passwords blanked,
                // but a previously typed email is kept.
                instance.stage = 0;
                instance.code = instance.newPass = instance.newPass2 = "";
                try { if (instance.email.Length == 0) instance.email = PlayerPrefs.GetString("loginEmail", ""); }
                catch { }
                instance.Open();
            }
            else if (fail != null)
            {
                Log.Info("Forgot Password: " + fail);
                NoticePanel.Show("FORGOT PASSWORD", fail);
            }
            else
            {
                NoticePanel.Show("FORGOT PASSWORD", "Please contact an admin to reset your password.\n\nOnce they have set a new password for you, you can change it to one of your own with Account settings.");
            }
        }

        void OnGUI()
        {
            // Stage 1 needs a taller box to fit three rows of fields.
            Rect box = Frame(420f, stage == 1 ? 360 : 300, "FORGOT PASSWORD");
            float lx = box.x + 24f, fx = box.x + 175f, fw = box.width - 32f - 167f;
            float y = box.y + 56f, row = 38f;

            if (stage == 0) Tabs(emailFields);
            else if (stage == 1) Tabs(codeFields);

            // The finished screen returns before GUI.enabled is touched, so nothing here is ever
            // disabled.
            if (stage == 2)
            {
                GUI.Label(new Rect(lx, box.y + 70f, box.width - 48f, 140f), message, wrap);
                if (GUI.Button(new Rect(box.x + (box.width - 140f) / 2f, box.y + box.height - 56f, 140f, 32f), "Back to login") || Enter()) Close();
                return;
            }

            // Greys out every control while a post is in flight; it is switched back on at the end
            // of OnGUI.
            GUI.enabled = !busy;
            if (stage == 0)
            {
                GUI.Label(new Rect(lx, y + 2f, 150f, 24f), "Email address");
                GUI.SetNextControlName(emailFields[0]);
                email = GUI.TextField(new Rect(fx, y, fw, 26f), email ?? "", 100);
                y += row;
                FocusFirst(emailFields[0]);
                MessageLine(new Rect(lx, y + 10f, box.width - 48f, 80f), busy ? "Sending..." : "We'll email you a code to choose a new password.");
                if ((GUI.Button(new Rect(box.x + 40f, box.y + box.height - 56f, 145f, 32f), "Send code") || Enter()) && !busy) StartCoroutine(Request());
            }
            else
            {
                GUI.Label(new Rect(lx, y + 2f, 150f, 24f), "Code from the email");
                GUI.SetNextControlName(codeFields[0]);
                code = GUI.TextField(new Rect(fx, y, fw, 26f), code ?? "", 6);
                y += row;

                GUI.Label(new Rect(lx, y + 2f, 150f, 24f), "New password");
                GUI.SetNextControlName(codeFields[1]);
                newPass = GUI.PasswordField(new Rect(fx, y, fw, 26f), newPass ?? "", '*', 64);
                y += row;

                GUI.Label(new Rect(lx, y + 2f, 150f, 24f), "Confirm password");
                GUI.SetNextControlName(codeFields[2]);
                newPass2 = GUI.PasswordField(new Rect(fx, y, fw, 26f), newPass2 ?? "", '*', 64);
                y += row;

                FocusFirst(codeFields[0]);
                MessageLine(new Rect(lx, y + 6f, box.width - 48f, 70f), busy ? "Saving..." : message);
                // Enter only submits once all three fields have text, so a stray Enter on the code
                // field doesn't raise an error, while the button always runs Confirm and its
                // checks.
                if ((GUI.Button(new Rect(box.x + 40f, box.y + box.height - 56f, 155f, 32f), "Change password") || (Enter() && (code ?? "").Length > 0 && (newPass ?? "").Length > 0 && (newPass2 ?? "").Length > 0)) && !busy) Confirm();
            }
            if (GUI.Button(new Rect(box.x + box.width - 185f, box.y + box.height - 56f, 145f, 32f), "Cancel")) Close();
            GUI.enabled = true;
        }

        IEnumerator Request()
        {
            email = (email ?? "").Trim();
            // Needs at least one character before the '@': "@x" and "ab" are rejected, "a@"
            // passes.
            if (email.IndexOf('@') <= 0) { Error("Please enter your email address."); yield break; }
            busy = true;
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            Dictionary<string, string> fields = null;
            string fail = null;
            yield return StartCoroutine(PostForm("/tfu/account/reset_request", form, (f, e) => { fields = f; fail = e; }));
            busy = false;
            if (fail != null) { Error(fail); yield break; }
            string msg = AccountClient.Of(fields, "message");
            // A reply without result=ok shows the server's message, which may be empty.
            if (AccountClient.Of(fields, "result") != "ok") { Error(msg); yield break; }
            stage = 1;
            // Moves focus to the code field on the next OnGUI, when the stage 1 fields first
            // appear.
            focusFirst = true;
            Info(msg);
        }

        void Confirm()
        {
            // The code is checked trimmed and must be exactly 6 characters; digits are not checked
            // here.
            if ((code ?? "").Trim().Length != 6) { Error("Type the 6-digit code from the email."); return; }
            if ((newPass ?? "").Length < 6) { Error("Your new password needs at least 6 characters."); return; }
            // Clearing both on a mismatch makes the user retype the pair rather than fix one
            // blindly.
            if (newPass != newPass2) { Error("The two passwords don't match. Please type them again."); newPass = newPass2 = ""; return; }
            StartCoroutine(Save());
        }

        IEnumerator Save()
        {
            busy = true;
            WWWForm form = new WWWForm();
            // The email is the trimmed one that Request sent the code to; stage 1 has no field to
            // change it.
            form.AddField("email", email);
            form.AddField("code", code.Trim());
            // The new password is sent as AccountClient.Hash over the email and password, not as
            // typed.
            form.AddField("new", AccountClient.Hash(email, newPass));
            Dictionary<string, string> fields = null;
            string fail = null;
            yield return StartCoroutine(PostForm("/tfu/account/reset_confirm", form, (f, e) => { fields = f; fail = e; }));
            busy = false;
            if (fail != null) { Error(fail); yield break; }
            string msg = AccountClient.Of(fields, "message");
            if (AccountClient.Of(fields, "result") != "ok") { Error(msg.Length > 0 ? msg : "That didn't work. Please try again."); yield break; }

            // Drops any password stored for this email, since it no longer matches the account.
            AccountClient.ForgetSavedPassword(email);
            newPass = newPass2 = code = "";
            stage = 2;
            Info(msg.Length > 0 ? msg : "Your password has been changed.");
        }
    }
}
