/*
 * Draws modal account windows with Unity's immediate-mode GUI and talks to the account server
 * through coroutines. The abstract base keeps a shared count of open windows, turns the game's
 * UICamera behaviours off while a window is enabled, and turns them back on when it is disabled.
 * Each OnGUI pass starts with Frame, which reads Enter and Tab for that event and draws the panel;
 * Tabs, FocusFirst and Enter then act on what Frame captured. NoticePanel and AccountSettingsPanel
 * each keep one persistent instance that Show reuses. The settings panel moves from login (stage
 * 0) to a change form (stage 1) to a result screen (stage 2), and each step posts a form through
 * PostForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Base for our account windows (notice, account settings). They are
    /// plain immediate-mode GUI drawn on top of the game. While one is
    /// open the game's UI cameras are paused and the cursor is kept free.
    /// Each window owns its own GameObject.
    /// </summary>
    public abstract class AccountWindow : MonoBehaviour
    {
        /// <summary>How many of our windows are on screen.</summary>
        public static int Showing;

        /// <summary>
        /// Shared by every window and created lazily inside Frame, because GUI.skin can only be
        /// read during OnGUI.
        /// </summary>
        protected static Texture2D black, edge;
        protected static GUIStyle title, wrap;
        /// <summary>
        /// True while a server request is running. OnGUI disables its controls and skips a second
        /// submit until the coroutine clears it.
        /// </summary>
        protected bool busy;
        protected bool messageIsError;
        /// <summary>
        /// Makes sure this window adds at most one to Showing, however often Open runs before the
        /// window is disabled.
        /// </summary>
        private bool counted;
        /// <summary>
        /// Both are set by Frame on each GUI event and read later in the same pass. tabNow is -1
        /// for Shift+Tab, 1 for Tab and 0 otherwise.
        /// </summary>
        private bool enterNow;
        private int tabNow;
        protected bool focusFirst = true;
        protected string message = "";
        /// <summary>
        /// Holds only the cameras this window switched off, so closing never turns on a camera that
        /// was already off.
        /// </summary>
        private readonly List<Behaviour> paused = new List<Behaviour>();

        void Awake()
        {
            // No GUILayout calls are made, so skip the layout pass.
            useGUILayout = false;
        }

        protected void Open()
        {
            // Showing counts windows, not calls. A second Show on an open window leaves it
            // unchanged.
            if (!counted)
            {
                Showing++;
                counted = true;
            }
            focusFirst = true;
            busy = false;
            message = "";
            // Enabling the component starts OnGUI and Update. Disabling it in Close runs
            // OnDisable, which gives the count back.
            enabled = true;
            // Open is called again on each Show, so the cameras this window paused are turned back
            // on before pausing again; cameras already off are left out and stay off on close.
            Pause(false);
            Pause(true);
        }

        protected void Close()
        {
            // OnDisable also restores the cameras; the list is empty by then, so this second call
            // does nothing.
            Pause(false);
            enabled = false;
        }

        void OnDisable()
        {
            Pause(false);
            if (counted)
            {
                counted = false;
                // Clamped so the count never drops below zero.
                Showing = Math.Max(0, Showing - 1);
            }
        }

        /// <summary>
        /// Turns the game's UI cameras off while a window is open, so the
        /// game's UI does not read the mouse and keyboard, and back on
        /// when it closes.
        /// </summary>
        private void Pause(bool pause)
        {
            try
            {
                if (pause)
                {
                    // Drop whatever the game's UI had selected.
                    try { UICamera.selectedObject = null; } catch { }
                    // Clearing here means a second pause forgets cameras it did not restore. Open
                    // avoids this by calling Pause(false) first.
                    paused.Clear();
                    foreach (UnityEngine.Object u in FindObjectsOfType(typeof(UICamera)))
                    {
                        Behaviour b = u as Behaviour;
                        if (b != null && b.enabled)
                        {
                            b.enabled = false;
                            paused.Add(b);
                        }
                    }
                }
                else
                {
                    foreach (Behaviour b in paused)
                    {
                        // The null test skips cameras that have been destroyed since they were
                        // paused.
                        if (b != null)
                        {
                            b.enabled = true;
                        }
                    }
                    paused.Clear();
                }
            }
            catch (Exception e)
            {
                // A failure is logged and swallowed, so an error here does not stop the window
                // from opening or closing.
                Log.Error("account window", e);
            }
        }

        /// <summary>
        /// Runs only while the component is enabled, so the cursor is forced free only while this
        /// window is open.
        /// </summary>
        void Update()
        {
            // Keep the cursor free and visible while a window is up.
            try { InputManager.UnlockCursor(this); } catch { }
            if (Screen.lockCursor)
            {
                Screen.lockCursor = false;
            }
            Screen.showCursor = true;
        }

        private static Texture2D Solid(Color c)
        {
            Texture2D t = new Texture2D(1, 1);
            t.SetPixel(0, 0, c);
            t.Apply();
            // HideAndDontSave keeps the 1x1 texture out of the hierarchy and alive across scene
            // loads. DrawTexture stretches it to any rect.
            t.hideFlags = HideFlags.HideAndDontSave;
            return t;
        }

        /// <summary>
        /// Draws a screen-filling box on top of the game and a black
        /// panel with a grey edge and a heading. Returns where to draw
        /// inside.
        /// </summary>
        protected Rect Frame(float w, float h, string heading)
        {
            // A lower depth draws on top, which puts the panel above other OnGUI drawing.
            GUI.depth = -100;
            Event e = Event.current;
            enterNow = e.type == EventType.KeyDown &&
                (e.keyCode == KeyCode.Return || (int)e.keyCode == 271);
            // Reset on every event so that Tabs only acts on the event that carried the key.
            tabNow = 0;
            if (e.type == EventType.KeyDown && (e.keyCode == KeyCode.Tab || e.character == '\t'))
            {
                if (e.keyCode == KeyCode.Tab)
                {
                    tabNow = e.shift ? -1 : 1;
                }
                // The event is consumed so the focused text field does not insert a tab. A KeyDown
                // that carries only the '\t' character is consumed as well, but it does not move
                // focus.
                e.Use();
            }
            if (black == null)
            {
                black = Solid(Color.black);
            }
            if (edge == null)
            {
                edge = Solid(new Color(0.45f, 0.45f, 0.45f));
            }
            if (title == null)
            {
                title = new GUIStyle(GUI.skin.label);
                title.alignment = TextAnchor.UpperCenter;
                title.fontStyle = FontStyle.Bold;
                wrap = new GUIStyle(GUI.skin.label);
                wrap.wordWrap = true;
            }

            // Scaled by screen height in steps of 540 pixels, between 1 and 3.
            float scale = Mathf.Clamp(Screen.height / 540f, 1f, 3f);
            // Example: a 1080-pixel-high screen gives scale 2, so a 1920-wide screen has a virtual
            // width of 960. Screens under 540 high stay at 1, so the panel can overflow.
            GUI.matrix = Matrix4x4.Scale(new Vector3(scale, scale, 1f));
            float sw = Screen.width / scale, sh = Screen.height / scale;

            // The empty full-screen box goes under the panel and covers the game behind it.
            GUI.Box(new Rect(0f, 0f, sw, sh), "");
            float x = (sw - w) / 2f;

            // A little below the middle of the screen.
            float y = Mathf.Min((sh - h) / 2f + 40f, sh - h - 4f);
            // Drawn one unit larger on every side before the black fill, which leaves a one-unit
            // grey border.
            GUI.DrawTexture(new Rect(x - 1f, y - 1f, w + 2f, h + 2f), edge);
            GUI.DrawTexture(new Rect(x, y, w, h), black);

            GUI.Label(new Rect(x, y + 8f, w, 24f), heading, title);
            return new Rect(x, y, w, h);
        }

        /// <summary>
        /// Loops Tab between the named fields of this window.
        /// </summary>
        protected void Tabs(string[] names)
        {
            if (tabNow == 0 || names.Length == 0)
            {
                return;
            }
            // IndexOf returns -1 when the focused control is not in the list, and then focus jumps
            // to the first name.
            int current = Array.IndexOf(names, GUI.GetNameOfFocusedControl());
            int next = current < 0
                ? 0
                : (current + (tabNow < 0 ? names.Length - 1 : 1)) % names.Length;
            GUI.FocusControl(names[next]);
            // Cleared so that a second call in the same event does not move focus again.
            tabNow = 0;
        }

        /// <summary>
        /// Puts the cursor in the given field once, on the next repaint.
        /// </summary>
        protected void FocusFirst(string name)
        {
            // Waits for a Repaint event, because the named control must have been drawn before it
            // can take focus. focusFirst is set again by Open and by the panel when the form
            // changes.
            if (focusFirst && Event.current.type == EventType.Repaint)
            {
                focusFirst = false;
                GUI.FocusControl(name);
            }
        }

        /// <summary>
        /// True on a frame where Enter arrived as a key press.
        /// </summary>
        protected bool Enter()
        {
            return enterNow;
        }

        protected void Error(string m)
        {
            message = m;
            messageIsError = true;
        }

        protected void Info(string m)
        {
            message = m;
            messageIsError = false;
        }

        protected void MessageLine(Rect r, string fallback)
        {
            Color c = GUI.color;
            if (messageIsError)
            {
                GUI.color = new Color(1f, 0.45f, 0.40f);
            }
            // The fallback is shown while no message is set, for example the hint text or
            // "Checking..." during a request.
            GUI.Label(r, message.Length > 0 ? message : fallback, wrap);
            // The saved colour is put back so the red tint does not spread to controls drawn
            // later.
            GUI.color = c;
        }

        /// <summary>
        /// Posts a form to the account server and hands back its parsed
        /// answer, or an error text when the server could not be reached.
        /// </summary>
        protected static IEnumerator PostForm(string path, WWWForm form,
            Action<Dictionary<string, string>, string> done)
        {
            string answer = null;
            string err = null;
            // Post's enumerator is stepped by hand and each value it yields is passed on, so the
            // request runs inside the caller's coroutine and this method ends only after it
            // finishes.
            IEnumerator req = AccountClient.Post(
                path, form, 15f, delegate(string t, string e) { answer = t; err = e; });
            while (req.MoveNext()) { yield return req.Current; }
            // A null answer means no reply arrived. Example: an error "timeout" gives "Could not
            // reach the account server (timeout). Please try again."
            if (answer == null)
            {
                done(null, "Could not reach the account server" +
                    (err != null ? " (" + err + ")" : "") + ". Please try again.");
                yield break;
            }
            // On success the callback gets the parsed fields and a null error. On failure it gets
            // a null dictionary and the message.
            done(AccountClient.Parse(answer), null);
        }
    }

    /// <summary>
    /// A simple message box with an OK button.
    /// </summary>
    public class NoticePanel : AccountWindow
    {
        private string heading = "";
        private string body = "";
        /// <summary>
        /// One window is kept per session. A later Show replaces the text, even while the window is
        /// open.
        /// </summary>
        private static NoticePanel instance;

        public static void Show(string heading, string body)
        {
            if (instance == null)
            {
                GameObject g = new GameObject("TFUNotice");
                // The window survives scene loads, so the static instance stays valid.
                DontDestroyOnLoad(g);
                instance = g.AddComponent<NoticePanel>();
            }
            instance.heading = heading;
            instance.body = body;
            instance.Open();
        }

        void OnGUI()
        {
            Rect r = Frame(400, 220, heading);
            GUI.Label(new Rect(r.x + 24f, r.y + 50f, r.width - 48f, 110f), body, wrap);
            // The button is centred. Enter closes the window just as a click does.
            if (GUI.Button(new Rect(r.x + (r.width - 140f) / 2f, r.y + r.height - 56f, 140f, 32f),
                "OK") || Enter())
            {
                Close();
            }
        }
    }

    /// <summary>
    /// Log in with the current account to change its password or display
    /// name. Problems reported by the server are shown as plain messages.
    /// </summary>
    public class AccountSettingsPanel : AccountWindow
    {
        /// <summary>
        /// The control names tie SetNextControlName, Tabs and FocusFirst together. An entry here
        /// must match the name given to its field in OnGUI.
        /// </summary>
        private static readonly string[] loginFields = { "as_email", "as_pass" };
        private static readonly string[] passFields = { "as_new", "as_new2" };
        private static readonly string[] nameFields = { "as_name" };

        private string email = "";
        private string pass = "";
        private string newPass = "";
        private string newPass2 = "";
        private string newName = "";
        private string accountName = "";
        private string renameMessage = "";
        private bool canRename;
        /// <summary>
        /// Show resets both values to 0. Only Verify moves stage to 1, and only Save or SaveName
        /// move it to 2.
        /// </summary>
        private int stage; // 0 log in, 1 change, 2 done
        private int mode;  // 0 password, 1 display name
        private static AccountSettingsPanel instance;

        public static void Show()
        {
            if (instance == null)
            {
                GameObject g = new GameObject("TFUAccountSettings");
                DontDestroyOnLoad(g);
                instance = g.AddComponent<AccountSettingsPanel>();
            }
            instance.stage = 0;
            instance.mode = 0;
            // Password and new-value fields are cleared on every Show. The email is kept and is
            // only read from PlayerPrefs while it is empty.
            instance.pass = instance.newPass = instance.newPass2 = instance.newName = "";
            try
            {
                if (instance.email.Length == 0)
                {
                    instance.email = PlayerPrefs.GetString("loginEmail", "");
                }
            }
            catch
            {
            }
            // Open also clears the message and busy and asks for focus on the first field again.
            instance.Open();
            Log.Info("Account settings opened");
        }

        void OnGUI()
        {
            // The change stage needs the taller panel for the toggle row above its fields.
            Rect r = Frame(420, stage == 1 ? 380f : 330f, "ACCOUNT SETTINGS");
            float x = r.x + 24f, fld = r.x + 175f, fldw = r.width - 199f, row = 38f;
            float y = r.y + 56f;

            if (stage == 0)
            {
                Tabs(loginFields);
            }
            else if (stage == 1)
            {
                // Tab only cycles through the fields of the form that is currently on screen.
                Tabs(mode == 0 ? passFields : nameFields);
            }

            if (stage == 2)
            {
                GUI.Label(new Rect(x, r.y + 70f, r.width - 48f, 140f), message, wrap);
                if (GUI.Button(new Rect(r.x + (r.width - 140f) / 2f, r.y + r.height - 56f, 140f, 32f),
                    "Back to login") || Enter())
                {
                    Close();
                }
                // The result screen returns before the main form, so the Cancel button is not
                // drawn there.
                return;
            }

            // Greys out every following control while a request runs. The Cancel button is
            // included.
            GUI.enabled = !busy;
            if (stage == 0)
            {
                GUI.Label(new Rect(x, y + 2f, 140f, 24f), "Email address");
                GUI.SetNextControlName(loginFields[0]);
                email = GUI.TextField(new Rect(fld, y, fldw, 26f), email ?? "", 100);
                y += row;
                GUI.Label(new Rect(x, y + 2f, 140f, 24f), "Password");
                GUI.SetNextControlName(loginFields[1]);
                pass = GUI.PasswordField(new Rect(fld, y, fldw, 26f), pass ?? "", '*', 64);
                y += row;
                // Puts the cursor in the password field when an email is already filled in.
                FocusFirst(email.Length > 0 ? loginFields[1] : loginFields[0]);
                MessageLine(new Rect(x, y + 10f, r.width - 48f, 80f),
                    busy ? "Checking..." : "Log in with your account to change its password or display name.");
                // Enter submits only when a password has been typed. A click always calls Verify,
                // which then checks both fields.
                bool submit = Enter() && (pass ?? "").Length > 0;
                if (GUI.Button(new Rect(r.x + 40f, r.y + r.height - 56f, 145f, 32f), "Log in") || submit)
                {
                    if (!busy)
                    {
                        StartCoroutine(Verify());
                    }
                }
            }
            else
            {
                GUI.Label(new Rect(x, y + 2f, r.width - 48f, 24f), "Logged in as " + accountName);
                y += 34f;
                float half = (r.width - 48f - 10f) / 2f;
                // Drawn with the button style so the two toggles act as tabs. Each returns true
                // while its mode is chosen, so only a change of mode resets focus and the message.
                bool m0 = GUI.Toggle(new Rect(x, y, half, 28f), mode == 0, "Password", GUI.skin.button);
                bool m1 = GUI.Toggle(new Rect(x + half + 10f, y, half, 28f), mode == 1, "Display name", GUI.skin.button);
                if (m0 && mode != 0)
                {
                    mode = 0;
                    focusFirst = true;
                    message = "";
                }
                else if (m1 && mode != 1)
                {
                    mode = 1;
                    focusFirst = true;
                    message = "";
                }
                y += 44f;

                if (mode == 0)
                {
                    GUI.Label(new Rect(x, y + 2f, 150f, 24f), "New password");
                    GUI.SetNextControlName(passFields[0]);
                    newPass = GUI.PasswordField(new Rect(fld, y, fldw, 26f), newPass ?? "", '*', 64);
                    y += row;
                    GUI.Label(new Rect(x, y + 2f, 150f, 24f), "Confirm password");
                    GUI.SetNextControlName(passFields[1]);
                    newPass2 = GUI.PasswordField(new Rect(fld, y, fldw, 26f), newPass2 ?? "", '*', 64);
                    y += row;
                    FocusFirst(passFields[0]);
                    MessageLine(new Rect(x, y + 6f, r.width - 48f, 70f),
                        busy ? "Saving..." : "Choose a new password (at least 6 characters).");
                    bool change = Enter() && (newPass ?? "").Length > 0 &&
                        (newPass2 ?? "").Length > 0;
                    if (GUI.Button(new Rect(r.x + 40f, r.y + r.height - 56f, 155f, 32f),
                        "Change password") || change)
                    {
                        if (!busy)
                        {
                            Change();
                        }
                    }
                }
                else
                {
                    // The name field and its button stay disabled unless the server allowed
                    // renaming at login.
                    GUI.enabled = !busy && canRename;
                    GUI.Label(new Rect(x, y + 2f, 150f, 24f), "New display name");
                    GUI.SetNextControlName(nameFields[0]);
                    newName = GUI.TextField(new Rect(fld, y, fldw, 26f), newName ?? "", 16);
                    y += row;
                    if (canRename)
                    {
                        FocusFirst(nameFields[0]);
                    }
                    // Re-enabled for the message line, so the explanation why renaming is off is
                    // drawn at full strength.
                    GUI.enabled = !busy;
                    MessageLine(new Rect(x, y + 6f, r.width - 48f, 90f),
                        busy ? "Saving..." : renameMessage);
                    GUI.enabled = !busy && canRename;
                    if (GUI.Button(new Rect(r.x + 40f, r.y + r.height - 56f, 155f, 32f),
                        "Change name") || (Enter() && canRename))
                    {
                        if (!busy && canRename)
                        {
                            Rename();
                        }
                    }
                    GUI.enabled = !busy;
                }
            }

            if (GUI.Button(new Rect(r.x + r.width - 185f, r.y + r.height - 56f, 145f, 32f), "Cancel"))
            {
                Close();
            }
            // Restores the global GUI state for any OnGUI drawing that follows.
            GUI.enabled = true;
        }

        private IEnumerator Verify()
        {
            email = (email ?? "").Trim();
            // The email needs an '@' after at least one character. For example "@x" and "bob" are
            // both rejected before any request is sent.
            if (email.IndexOf('@') <= 0 || (pass ?? "").Length == 0)
            {
                Error("Enter your email address and password.");
                yield break;
            }
            busy = true;
            message = "";
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            // The password field carries the value of AccountClient.Hash for this email and
            // password, not the typed text.
            form.AddField("pass", AccountClient.Hash(email, pass));
            Dictionary<string, string> f = null;
            string fail = null;
            yield return StartCoroutine(PostForm("/tfu/account/login", form,
                delegate(Dictionary<string, string> d, string e) { f = d; fail = e; }));
            // busy is cleared before the result is checked, so the form can be used again after
            // any outcome.
            busy = false;
            if (fail != null)
            {
                Error(fail);
                yield break;
            }
            if (AccountClient.Of(f, "result") != "ok")
            {
                string m = AccountClient.Of(f, "message");
                Error(m.Length > 0 ? m : "Wrong email address or password.");
                // A rejected login clears the password, so Enter stays inert until it is typed
                // again.
                pass = "";
                yield break;
            }
            accountName = AccountClient.Of(f, "name");
            // Renaming is allowed only when the server sends exactly "1". Any other value or a
            // missing field turns it off.
            canRename = AccountClient.Of(f, "rename") == "1";
            renameMessage = AccountClient.Of(f, "rename_message");
            if (renameMessage.Length == 0)
            {
                renameMessage = canRename ? "Choose your new display name." : "Display name changes are turned off.";
            }
            stage = 1;
            // Entering stage 1 moves the cursor to the first field of the change form.
            focusFirst = true;
            message = "";
        }

        private void Change()
        {
            // Example: "abc12" is five characters and is refused here with no request sent.
            if ((newPass ?? "").Length < 6)
            {
                Error("Your new password needs at least 6 characters.");
                return;
            }
            if (newPass != newPass2)
            {
                Error("The two passwords don't match. Please type them again.");
                // Both fields are cleared after a mismatch so the user types them again from the
                // first field.
                newPass = newPass2 = "";
                focusFirst = true;
                return;
            }
            StartCoroutine(Save());
        }

        private IEnumerator Save()
        {
            busy = true;
            message = "";
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            // The old login hash is sent along with the new one, and both are built from the same
            // email.
            form.AddField("pass", AccountClient.Hash(email, pass));
            form.AddField("new", AccountClient.Hash(email, newPass));
            Dictionary<string, string> f = null;
            string fail = null;
            yield return StartCoroutine(PostForm("/tfu/account/change_password", form,
                delegate(Dictionary<string, string> d, string e) { f = d; fail = e; }));
            busy = false;
            if (fail != null)
            {
                Error(fail);
                yield break;
            }
            if (AccountClient.Of(f, "result") != "ok")
            {
                string m = AccountClient.Of(f, "message");
                Error(m.Length > 0 ? m : "The password could not be changed. Please try again.");
                yield break;
            }
            Log.Info("Account password changed for '" + accountName + "'");
            // A saved login for this account no longer works.
            AccountClient.ForgetSavedPassword(email);
            pass = newPass = newPass2 = "";
            stage = 2;
            Info("Your password has been changed.\n\nUse your new password the next time you log in.");
        }

        private void Rename()
        {
            newName = (newName ?? "").Trim();
            if (newName.Length < 3)
            {
                Error("Display names need at least 3 characters.");
                return;
            }
            StartCoroutine(SaveName());
        }

        private IEnumerator SaveName()
        {
            busy = true;
            message = "";
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            form.AddField("pass", AccountClient.Hash(email, pass));
            form.AddField("name", newName);
            Dictionary<string, string> f = null;
            string fail = null;
            yield return StartCoroutine(PostForm("/tfu/account/change_name", form,
                delegate(Dictionary<string, string> d, string e) { f = d; fail = e; }));
            busy = false;
            if (fail != null)
            {
                Error(fail);
                yield break;
            }
            // The server's message is read before the result check, because it is shown on both
            // success and failure.
            string m = AccountClient.Of(f, "message");
            if (AccountClient.Of(f, "result") != "ok")
            {
                Error(m.Length > 0 ? m : "Your display name could not be changed.");
                yield break;
            }
            Log.Info("Display name changed to '" +
                AccountClient.Of(f, "name") + "'");
            // The login password is cleared, so any further change needs a new login through Show.
            pass = "";
            stage = 2;
            Info(m.Length > 0 ? m : "Your display name has been changed.");
        }
    }
}
