using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

namespace TFUMod {
// Client side of the account service on the content server.
//
// The client sends the email address and a salted hash of the password (never the password
// itself); the answer says whether the login is accepted. An HTTPS address for the same server
// is preferred when one is set up and answers; otherwise the plain http content address is used.
public static class AccountClient {
    private static string httpsBase;   // from <AccountServerHttps> in our settings or the game's config.xml
    private static bool httpsLooked;
    private static bool httpsFailed;

    // what's stored in PlayerPrefs instead of the password when "Remember" is on
    public const string RememberedMarker = "tfu-remembered";

    // the hash sent for a password: sha256 of TFU|email|password
    public static string Hash(string email, string password) {
        byte[] b = Encoding.UTF8.GetBytes("TFU|" + (email ?? "").Trim().ToLowerInvariant() + "|" + password);
        byte[] h;
        using (SHA256Managed sha = new SHA256Managed()) h = sha.ComputeHash(b);
        StringBuilder sb = new StringBuilder(64);
        foreach (byte x in h) sb.Append(x.ToString("x2"));
        return sb.ToString();
    }

    // already a 64-hex hash?
    public static bool LooksHashed(string pass) {
        // Accepts exactly what Hash produces: 64 characters, digits and lowercase a-f only; any
        // uppercase letter makes this false.
        if (pass == null || pass.Length != 64) return false;
        foreach (char c in pass) {
            bool hex = (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f');
            if (!hex) return false;
        }
        return true;
    }

    // where the logins go - the game's content server
    // (<AccountServer> overrides it)
    public static string CdnBase() {
        string b = Config.Get("AccountServer", "");
        if (b.Length == 0) {
            try {
                ClientConfig c = ClientConfig.Instance;
                if (c != null) b = c.GameCdnAddress;
            } catch {}
        }
        if (string.IsNullOrEmpty(b)) return null;
        if (!b.StartsWith("http://") && !b.StartsWith("https://")) b = "http://" + b;
        // A trailing '/' is dropped, so "/tfu/..." paths join with a single slash.
        return b.TrimEnd('/');
    }

    // The HTTPS address of the account server: <AccountServerHttps> from our settings, else from
    // the game's config.xml. None set (or HTTPS failed this session) = null, plain http only.
    public static string HttpsBase() {
        if (!httpsLooked) {
            httpsLooked = true;
            string b = Config.Get("AccountServerHttps", "");   // our settings - checked first
            if (b.Length == 0) {
                try {
                    string xml = File.ReadAllText(Path.Combine(Application.dataPath, "config.xml"));
                    int start = xml.IndexOf("<AccountServerHttps>", StringComparison.Ordinal);
                    int end = xml.IndexOf("</AccountServerHttps>", StringComparison.Ordinal);
                    // The opening tag "<AccountServerHttps>" is 20 characters, so the text starts
                    // just past it; only the first pair of tags is read, and a closing tag before
                    // the opening one leaves the address empty.
                    if (start >= 0 && end > start) b = xml.Substring(start + 20, end - start - 20).Trim();
                } catch {}
            }
            if (b.Length > 0 && !b.StartsWith("https://", StringComparison.OrdinalIgnoreCase)) b = "https://" + b.Replace("http://", "");
            httpsBase = b.Length > 0 ? b.TrimEnd('/') : null;
        }
        // The address is looked up once per run (httpsLooked); after one fallback this returns
        // null until restart, so settings changes need a restart too.
        return httpsFailed ? null : httpsBase;
    }

    // POST a login form; preferred (HTTPS) address first, the game's own when it refuses.
    // The done callback gets the answer, or null + an error message.
    public static IEnumerator Post(string path, WWWForm form, float timeout, Action<string, string> done) {
        string https = HttpsBase();
        string http = CdnBase();
        string err = null;
        if (https != null) {
            WWW w = new WWW(https + path, form);
            // Real time, so a paused or slowed game doesn't stretch the timeout; an unfinished
            // request is disposed and reported as "timed out".
            float until = Time.realtimeSinceStartup + timeout;
            while (!w.isDone && Time.realtimeSinceStartup < until)
                yield return null;
            if (w.isDone && string.IsNullOrEmpty(w.error)) {
                string t = w.text;
                w.Dispose();
                done(t, null);
                yield break;
            }
            err = w.isDone ? w.error : "timed out";
            w.Dispose();
            // Here httpsFailed stays false, so the next request tries HTTPS again; only a fallback
            // to plain http turns HTTPS off for the session.
            if (Config.GetBool("AccountHttpsOnly", false) || http == null) {   // no plain address - pass the failure on
                done(null, err);
                yield break;
            }
            httpsFailed = true;
            Log.Info("Account server over HTTPS (" + https + ") didn't work: " + err + " - using " + http + " until the game restarts");
        }
        if (http == null) {
            done(null, err ?? "No content server is set up (GameCdnAddress in config.xml).");
            yield break;
        }
        WWW w2 = new WWW(http + path, form);
        float until2 = Time.realtimeSinceStartup + timeout;
        while (!w2.isDone && Time.realtimeSinceStartup < until2)
            yield return null;
        if (w2.isDone && string.IsNullOrEmpty(w2.error)) {
            string t = w2.text;
            w2.Dispose();
            done(t, null);
            yield break;
        }
        string err2 = w2.isDone ? w2.error : "timed out";
        w2.Dispose();
        done(null, err2);
    }

    // GET a text file over HTTPS first, then http.
    // Done callback gets the text, or null.
    public static IEnumerator GetText(string path, float timeout, Action<string> done) {
        foreach (string b in new[] { HttpsBase(), CdnBase() }) {
            if (b == null) continue;
            WWW w = new WWW(b + path);
            float until = Time.realtimeSinceStartup + timeout;
            while (!w.isDone && Time.realtimeSinceStartup < until)
                yield return null;
            bool ok = w.isDone && string.IsNullOrEmpty(w.error);
            string text = ok ? w.text : null;
            w.Dispose();
            if (ok) { done(text); yield break; }
            // Marks HTTPS as failed so later Post and GetText calls go straight to the plain
            // address. Both addresses are read once, when the array is built.
            if (b == HttpsBase()) httpsFailed = true;   // https didn't answer - try the plain address
        }
        done(null);
    }

    // key=value lines -> dictionary
    public static Dictionary<string, string> Parse(string text) {
        Dictionary<string, string> d = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        if (string.IsNullOrEmpty(text)) return d;
        string[] lines = text.Split('\n');
        foreach (string ln in lines) {
            string l = ln.TrimEnd('\r');
            int i = l.IndexOf('=');
            // Splits at the first '=', so values may contain '='; lines without one, or starting
            // with one, are skipped, and a repeated key keeps its last value.
            if (i > 0) d[l.Substring(0, i)] = l.Substring(i + 1);
        }
        return d;
    }

    public static string Of(Dictionary<string, string> d, string key) {
        string v;
        // A missing key or a null dictionary gives "", so callers compare against "" and never
        // need a null check.
        return d != null && d.TryGetValue(key, out v) ? v : "";
    }

    // --- "Remember password" - stored on this computer only ---

    public static bool Remember {
        get { try { return PlayerPrefs.GetInt("tfuRememberPassword", 0) == 1; } catch { return false; } }
        set {
            try {
                PlayerPrefs.SetInt("tfuRememberPassword", value ? 1 : 0);
                // Turning Remember off also drops the saved email and hash.
                if (!value) { PlayerPrefs.DeleteKey("tfuRememberedEmail"); PlayerPrefs.DeleteKey("tfuRememberedHash"); }
                PlayerPrefs.Save();
            } catch {}
        }
    }
    public static string RememberedEmail { get { try { return PlayerPrefs.GetString("tfuRememberedEmail", ""); } catch { return ""; } } }
    private static string RememberedHash { get { try { return PlayerPrefs.GetString("tfuRememberedHash", ""); } catch { return ""; } } }
    public static bool HasRemembered { get { return Remember && RememberedEmail.Length > 0 && LooksHashed(RememberedHash); } }

    // a login that FAILED may mean the saved password no longer works (it was changed) - drop it
    public static void ForgetSavedPassword(string email) {
        try {
            // Only clears the hash when the email matches the remembered one; the email itself is
            // kept, but HasRemembered is false from now on.
            if (!string.Equals((email ?? "").Trim(), RememberedEmail, StringComparison.OrdinalIgnoreCase)) return;   // another account's - not ours
            PlayerPrefs.DeleteKey("tfuRememberedHash");
            PlayerPrefs.Save();
            Log.Info("Saved password cleared (the password was changed)");
        } catch {}
    }

    // store or clear the remembered hash, per the Remember toggle
    private static void SaveRemembered(string email, string hash) {
        try {
            if (Remember) {
                PlayerPrefs.SetString("tfuRememberedEmail", email);
                PlayerPrefs.SetString("tfuRememberedHash", hash);
            } else {
                PlayerPrefs.DeleteKey("tfuRememberedEmail");
                PlayerPrefs.DeleteKey("tfuRememberedHash");
            }
            PlayerPrefs.Save();
        } catch {}
    }

    // The login handshake: the login service, the typed login (email, password), and the continuations.
    public static IEnumerator Login(MockLobbyService lobby, LoginDetails details,
                                    Action<LoginSuccessData> onSuccess, Action<LoginResult> onFailure) {
        // what goes on the wire is the hash; a saved password is stored as the hash already,
        // the "remembered" marker means "use the stored hash".
        string email = (details.email ?? "").Trim();
        string pw = details.password ?? "";
        // The hash is worked out first, so a typed password of exactly 64 lowercase hex characters
        // is sent as it stands, and an empty password with nothing remembered is sent as
        // Hash(email, "").
        string hash = LooksHashed(pw) ? pw : Hash(email, pw);
        // The stored hash replaces it only for the remembered marker or an empty box, and only
        // when the typed email matches the saved one, ignoring case.
        if (pw == RememberedMarker || pw.Length == 0) {
            if (HasRemembered && string.Equals(email, RememberedEmail, StringComparison.OrdinalIgnoreCase))
                hash = RememberedHash;
        }
        try {
            // Overwrites the typed password in the login details with the hash, so whatever reads
            // these details later never holds the plain password. A missing field is skipped
            // silently.
            FieldInfo pf = typeof(LoginDetails).GetField("password", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (pf != null) pf.SetValue(details, hash);
        } catch (Exception e) { Log.Error("login password", e); }
        try {
            // so the lobby service keeps the login details
            FieldInfo lf = typeof(MockLobbyService).GetField("lastLoginDetails", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (lf != null) lf.SetValue(lobby, details);
        } catch (Exception e) { Log.Error("login details", e); }

        bool admin = false;
        // When the account service answers:
        //   ok         -> log in, and remember the hash if the player asked us to.
        //   banned /   -> refuse to log in, say why - the message is shown verbatim.
        //   required   -> refuse.
        if ((CdnBase() != null || HttpsBase() != null) && email.Length > 0) {
            // Stepped by hand inside this coroutine, passing its yields up, so the post below
            // waits for it to finish.
            IEnumerator key = NetSecurity.FetchKey();
            while (key.MoveNext())
                yield return key.Current;
            WWWForm form = new WWWForm();
            form.AddField("email", email);
            form.AddField("pass", hash);
            string answer = null, wwwError = null;
            // The callback fills these locals; stepping req here means they are set by the time
            // the loop ends.
            IEnumerator req = Post("/tfu/account/login", form, 10f, delegate(string t, string e) { answer = t; wwwError = e; });
            while (req.MoveNext())
                yield return req.Current;
            Dictionary<string, string> d = null;
            if (answer != null) d = Parse(answer);
            string ar = Of(d, "result");
            if (ar == "ok") {
                SaveRemembered(email, hash);
                admin = Of(d, "admin") == "1";
                Log.Info("Account login OK: '" + Of(d, "name") + "'" + (admin ? " (admin)" : ""));
            } else if (ar == "banned" || (ar.Length > 0 && Of(d, "required") == "1")) {
                string why = Of(d, "message");
                if (why.Length == 0) why = "Wrong email address or password.";
                Log.Info("Account login refused: " + why);
                Fail(onFailure, why);
                yield break;                     // don't go on as a guest
            } else if (ar.Length == 0) {
                Log.Info("Account check: no answer from the content server (" + wwwError + ") - the game server decides");
            } else {
                Log.Info("Not an account login - accounts aren't required, carrying on as '" + email + "'");
            }
        }
        LastMessage = "";                        // a fresh login's answer
        if (onSuccess != null) onSuccess(new LoginSuccessData((Faction)(-1), admin, 0));    // no faction yet, the admin flag and a version of 0
    }

    // the message last given for a refused login - shown on the login screen
    public static string LastMessage = "";
    private static void Fail(Action<LoginResult> onFailure, string msg) {
        LastMessage = msg;
        // LoginResult is looked up by name; if it has no such member the error is logged, and the
        // message is still set on the next line.
        try { if (onFailure != null) onFailure((LoginResult)Enum.Parse(typeof(LoginResult), "AUTHENTICATION_FAILED")); }
        catch (Exception e) { Log.Error("login failure", e); }
        try { TUUIDataStore.instance.SetValue("Login.Message", msg); } catch {}
    }
}

// The "Create account" popup on the game's login screen - email, password (twice),
// display name. Posts to /tfu/account/register; on success the login email box is filled in so
// the player just presses Login.
public class SignUpPanel : MonoBehaviour {
    private static SignUpPanel instance;
    private string email = "", pass = "", pass2 = "", displayName = "";
    private string message = "";
    private bool busy, done, messageIsError;
    private readonly List<Behaviour> pausedUi = new List<Behaviour>();
    private bool focusFirst = true;
    // Tab order between the boxes: Unity's GUI has no such thing, so we walk the focused
    // field on Tab (or shift+Tab) ourselves.
    private static readonly string[] fields = { "su_email", "su_pass", "su_pass2", "su_name" };

    public static void Show() {
        if (instance == null) {
            GameObject go = new GameObject("TFUSignUp");
            UnityEngine.Object.DontDestroyOnLoad(go);
            instance = go.AddComponent<SignUpPanel>();
        }
        // Email and display name are kept between openings; passwords and messages start empty.
        instance.message = "";
        instance.done = false;
        instance.busy = false;
        instance.pass = "";
        instance.pass2 = "";
        instance.focusFirst = true;
        instance.enabled = true;
        instance.PauseGameUi(true);
        Log.Info("Sign-up window opened");
    }
    public static bool Open { get { return instance != null && instance.enabled; } }

    /// <summary>
    /// No layout pass, so OnGUI must use only fixed-Rect GUI calls, never GUILayout.
    /// </summary>
    void Awake() { useGUILayout = false; }

    void PauseGameUi(bool pause) {
        try {
            if (pause) {
                try { UICamera.selectedObject = null; } catch {}
                pausedUi.Clear();
                // Every enabled UICamera is switched off so the game's own UI takes no clicks or
                // keys under the panel; only the ones switched off here are switched back on.
                foreach (UnityEngine.Object u in UnityEngine.Object.FindObjectsOfType(typeof(UICamera))) {
                    Behaviour b = u as Behaviour;
                    if (b != null && b.enabled) { b.enabled = false; pausedUi.Add(b); }
                }
            } else {
                foreach (Behaviour b in pausedUi) if (b != null) b.enabled = true;
                pausedUi.Clear();
            }
        } catch (Exception e) { Log.Error("sign-up ui", e); }
    }

    void Close() { PauseGameUi(false); enabled = false; }
    /// <summary>
    /// Close and OnDisable both restore; the second call finds the list empty and does nothing.
    /// </summary>
    void OnDisable() { PauseGameUi(false); }

    void Update() {
        // Runs every frame, so the cursor stays free even if the game locks it again.
        try { InputManager.UnlockCursor(this); } catch {}
        if (Screen.lockCursor) Screen.lockCursor = false;
        Screen.showCursor = true;
    }

    // backdrop so the panel reads clearly over the login screen
    private static Texture2D black, edge;
    private static GUIStyle title;
    private static Texture2D Solid(Color c) {
        Texture2D t = new Texture2D(1, 1);
        t.SetPixel(0, 0, c);
        t.Apply();
        // Kept across scene loads and never saved; the static fields reuse it for every opening.
        t.hideFlags = HideFlags.HideAndDontSave;
        return t;
    }
    void OnGUI() {
        GUI.depth = -100;
        if (black == null) black = Solid(Color.black);
        if (edge == null) edge = Solid(new Color(0.45f, 0.45f, 0.45f));
        if (title == null) { title = new GUIStyle(GUI.skin.label); title.alignment = TextAnchor.UpperCenter; title.fontStyle = FontStyle.Bold; }
        // At 1080 lines u = 2, so a 1920-wide screen is laid out as 960x540; below 540 lines u
        // stays 1.
        float u = Mathf.Clamp(Screen.height / 540f, 1f, 3f);     // sizes follow the screen height: 1x at 540 lines
        GUI.matrix = Matrix4x4.Scale(new Vector3(u, u, 1f));
        float sw = Screen.width / u, sh = Screen.height / u;
        GUI.Box(new Rect(0f, 0f, sw, sh), "");                   // full-screen backdrop

        float W = 400f, H = 360f;
        float x = (sw - W) / 2f;
        // At 540 lines: (540 - 360) / 2 + 40 = 130, below the limit of 540 - 360 - 4 = 176, so 130
        // is used.
        float y = Mathf.Min((sh - H) / 2f + 40f, sh - H - 4f);   // a little below centre, kept on screen
        GUI.DrawTexture(new Rect(x - 1f, y - 1f, W + 2f, H + 2f), edge);
        GUI.DrawTexture(new Rect(x, y, W, H), black);
        GUI.Label(new Rect(x, y + 8f, W, 24f), "CREATE ACCOUNT", title);

        if (done) {
            GUI.Label(new Rect(x + 20f, y + 70f, W - 40f, 140f), message);
            if (GUI.Button(new Rect(x + (W - 140f) / 2f, y + H - 56f, 140f, 32f), "Back to login")) Close();
            return;
        }

        // the Enter key (main or keypad)
        Event ev = Event.current;
        bool enter = ev.type == EventType.KeyDown && (ev.keyCode == KeyCode.Return || (int)ev.keyCode == 271);
        // Tab / shift+Tab between the boxes
        if (ev.type == EventType.KeyDown && (ev.keyCode == KeyCode.Tab || ev.character == '\t')) {
            if (ev.keyCode == KeyCode.Tab) {
                int i = Array.IndexOf(fields, GUI.GetNameOfFocusedControl());
                // Shift+Tab adds Length - 1, which steps back with wrap-around: from the first box
                // (0) to the last (3). Focus outside the boxes goes to the first.
                int n = i < 0 ? 0 : (i + (ev.shift ? fields.Length - 1 : 1)) % fields.Length;
                GUI.FocusControl(fields[n]);
            }
            ev.Use();                                // don't let any box put in the Tab character itself
        }

        // GUI.enabled is shared GUI state; it is set back to true at the end of OnGUI so other GUI
        // code isn't greyed out.
        GUI.enabled = !busy;
        float lx = x + 24f, fx = x + 160f, fw = W - 184f, h = 38f;
        float yy = y + 60f - 8f;
        GUI.Label(new Rect(lx, yy + 2f, 130f, 24f), "Email address");             GUI.SetNextControlName(fields[0]); email = GUI.TextField(new Rect(fx, yy, fw, 26f), email ?? "", 100); yy += h;
        GUI.Label(new Rect(lx, yy + 2f, 130f, 24f), "Password");                  GUI.SetNextControlName(fields[1]); pass = GUI.PasswordField(new Rect(fx, yy, fw, 26f), pass ?? "", '*', 64); yy += h;
        GUI.Label(new Rect(lx, yy + 2f, 130f, 24f), "Confirm password");          GUI.SetNextControlName(fields[2]); pass2 = GUI.PasswordField(new Rect(fx, yy, fw, 26f), pass2 ?? "", '*', 64); yy += h;
        GUI.Label(new Rect(lx, yy + 2f, 130f, 24f), "Display name");              GUI.SetNextControlName(fields[3]); displayName = GUI.TextField(new Rect(fx, yy, fw, 26f), displayName ?? "", 16); yy += h;
        // the first box gets focus the first time around only (an every-frame FocusControl
        // would pull the text cursor back to the start of the box)
        if (focusFirst && ev.type == EventType.Repaint) { focusFirst = false; GUI.FocusControl(fields[0]); }
        Color prev = GUI.color;
        if (messageIsError) GUI.color = new Color(1f, 0.45f, 0.4f);
        GUI.Label(new Rect(lx, yy + 6f, W - 48f, 70f),
                  busy ? "Creating your account..."
                       : (message.Length > 0 ? message : "Your display name is shown over your bot, on both sides."));
        GUI.color = prev;

        bool doEnter = enter;
        if (GUI.Button(new Rect(x + 40f, y + H - 56f, 145f, 32f), "Create account") || (doEnter && !busy)) Submit();
        if (GUI.Button(new Rect(x + W - 185f, y + H - 56f, 145f, 32f), "Cancel")) Close();
        GUI.enabled = true;
    }

    private void Error(string m) { message = m; messageIsError = true; }

    private void Submit() {
        email = (email ?? "").Trim();
        displayName = (displayName ?? "").Trim();
        int at = email.IndexOf('@');
        if (at <= 0 || email.LastIndexOf('.') < at || email.IndexOf(' ') >= 0) { Error("Please enter a valid email address."); return; }
        if ((pass ?? "").Length < 6) { Error("Your password needs at least 6 characters."); return; }
        // Both boxes are cleared so the player types the password twice again.
        if (pass != pass2) { Error("The two passwords don't match. Please type them again."); pass = pass2 = ""; return; }
        if (displayName.Length < 3) { Error("Your display name needs at least 3 characters."); return; }
        if (AccountClient.CdnBase() == null && AccountClient.HttpsBase() == null) { Error("No content server is set up (GameCdnAddress in config.xml)."); return; }
        StartCoroutine(Send());
    }

    // The server does the checking; the reply says "created" or why not.
    private IEnumerator Send() {
        // Blocks the buttons and Enter until the reply or the failure comes back.
        busy = true;
        message = "";
        WWWForm form = new WWWForm();
        form.AddField("email", email);
        // The email was already trimmed in Submit, so this hash matches the one Login computes.
        form.AddField("pass", AccountClient.Hash(email, pass));     // never the password itself - the server only wants the hash
        form.AddField("name", displayName);
        string answer = null, err = null;
        IEnumerator req = AccountClient.Post("/tfu/account/register", form, 15f, delegate(string t, string e) { answer = t; err = e; });
        while (req.MoveNext())
            yield return req.Current;
        busy = false;
        if (answer == null) { Error("Could not reach the account server" + (err != null ? " (" + err + ")" : "") + ". Please try again."); yield break; }
        Dictionary<string, string> d = AccountClient.Parse(answer);
        if (AccountClient.Of(d, "result") != "ok") {
            string why = AccountClient.Of(d, "message");
            Error(why.Length > 0 ? why : "The account could not be created. Please try again.");   // the account service's own words
            if (AccountClient.Of(d, "field") == "pass") pass = pass2 = "";   // a password problem - let them start those boxes again
            yield break;
        }
        Log.Info("Account created for '" + AccountClient.Of(d, "name") + "'");
        // fill the login screen's email box so logging in is just a Login button press away
        try { TUUIDataStore.instance.SetValue("Login.EmailAddress", email); } catch {}
        try { PlayerPrefs.SetString("loginEmail", email); PlayerPrefs.SetString("tfuLoginName", email); PlayerPrefs.Save(); } catch {}
        pass = pass2 = "";   // never left sitting in the (now hidden) boxes
        done = true;
        messageIsError = false;
        message = "Your account has been created, " + AccountClient.Of(d, "name") + "!\n\nYou can now log in with your email address and password.";
    }
}

// Keeps an eye on the login screen - whenever UILogin exists and has no LoginExtras
// yet, add them.
public class LoginWatcher : MonoBehaviour {
    private static LoginWatcher instance;
    private float next;

    public static void Begin() {
        // At most one watcher, and none on a server.
        if (instance != null || Config.IsServer) return;
        GameObject go = new GameObject("TFULoginWatcher");
        UnityEngine.Object.DontDestroyOnLoad(go);
        instance = go.AddComponent<LoginWatcher>();
    }

    void Update() {
        // Checks twice a second in real time; next starts at 0, so the first frame checks at once.
        if (Time.realtimeSinceStartup < next) return;
        next = Time.realtimeSinceStartup + 0.5f;
        try {
            UILogin ui = UnityEngine.Object.FindObjectOfType(typeof(UILogin)) as UILogin;
            if (ui != null && ui.GetComponent<LoginExtras>() == null)
                ui.gameObject.AddComponent<LoginExtras>();
        } catch (Exception e) {
            Log.Error("login screen extras", e);
            // Any error switches the watcher off for the rest of the session.
            enabled = false;
        }
    }
}
}
