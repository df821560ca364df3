using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// The mod's own login window (OriginalLoginScreen = false): email address, password and side.
    /// It logs in through the client's own login (ClientApplication), so the account check
    /// (Hooks.LobbyLogin -> AccountClient.Login) decides; a refused login shows the account
    /// service's message here and the window stays open for another try.
    /// </summary>
    public class LoginPanel : AccountWindow
    {
        private static readonly string[] fields = { "lp_email", "lp_pass" };
        private static LoginPanel instance;
        private ClientApplication app;
        private string email = "";
        private string password = "";
        private Faction side = Faction.AUTOBOT;

        public static void Show(ClientApplication app)
        {
            if (instance == null)
            {
                GameObject g = new GameObject("TFULogin");
                DontDestroyOnLoad(g);
                instance = g.AddComponent<LoginPanel>();
            }
            instance.app = app;
            instance.password = "";
            instance.side = AutoLogin.Side();
            // The email is kept from the last time, or taken from the last login.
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
            instance.Open();
            // A refused login that brought the window up (AutoLogin) is said here.
            if (AccountClient.LastMessage.Length > 0)
            {
                instance.Error(AccountClient.LastMessage);
            }
            Log.Info("Login window opened - server " + Hooks.GameServerAddress());
        }

        void OnGUI()
        {
            // The sign-up window draws over the same spot; this one waits while it is open.
            if (SignUpPanel.Open)
            {
                return;
            }
            Rect r = Frame(420f, 320f, "LOG IN");
            float x = r.x + 24f, fld = r.x + 150f, fldw = r.width - 174f, row = 38f;
            float y = r.y + 56f;
            Tabs(fields);

            GUI.enabled = !busy;
            GUI.Label(new Rect(x, y + 2f, 120f, 24f), "Email address");
            GUI.SetNextControlName(fields[0]);
            email = GUI.TextField(new Rect(fld, y, fldw, 26f), email ?? "", 100);
            y += row;
            GUI.Label(new Rect(x, y + 2f, 120f, 24f), "Password");
            GUI.SetNextControlName(fields[1]);
            password = GUI.PasswordField(new Rect(fld, y, fldw, 26f), password ?? "", '*', 64);
            y += row;
            FocusFirst(email.Length > 0 ? fields[1] : fields[0]);

            GUI.Label(new Rect(x, y + 4f, 120f, 24f), "Side");
            float half = (fldw - 10f) / 2f;
            bool autobot = GUI.Toggle(new Rect(fld, y, half, 28f), side != Faction.DECEPTICON, "Autobot", GUI.skin.button);
            bool decepticon = GUI.Toggle(new Rect(fld + half + 10f, y, half, 28f), side == Faction.DECEPTICON, "Decepticon", GUI.skin.button);
            if (decepticon && side != Faction.DECEPTICON)
            {
                side = Faction.DECEPTICON;
            }
            else if (autobot && side == Faction.DECEPTICON)
            {
                side = Faction.AUTOBOT;
            }
            y += 44f;
            MessageLine(new Rect(x, y, r.width - 48f, 60f), busy ? "Logging in..." : "Log in with your account.");

            // Enter logs in only once a password has been typed.
            bool submit = Enter() && (password ?? "").Length > 0;
            if ((GUI.Button(new Rect(r.x + 40f, r.y + r.height - 56f, 145f, 32f), "Log in") || submit) && !busy)
            {
                Submit();
            }
            if (GUI.Button(new Rect(r.x + r.width - 185f, r.y + r.height - 56f, 145f, 32f), "Create account") && !busy)
            {
                SignUpPanel.Show();
            }
            GUI.enabled = true;
        }

        private void Submit()
        {
            email = (email ?? "").Trim();
            if (email.IndexOf('@') <= 0 || (password ?? "").Length == 0)
            {
                Error("Enter your email address and password.");
                return;
            }
            busy = true;
            Info("");
            try
            {
                PlayerPrefs.SetString("loginEmail", email);
                PlayerPrefs.Save();
            }
            catch
            {
            }
            Log.Info("Logging in as " + email + " (" + side + ")");
            AutoLogin.LogIn(app, email, password, side, LoggedIn, Refused);
        }

        private void LoggedIn(LoginSuccessData result)
        {
            busy = false;
            password = "";
            Close();
        }

        private void Refused(LoginResult result)
        {
            busy = false;
            // The password is cleared after a refused login so it must be typed again.
            password = "";
            focusFirst = true;
            string why = AccountClient.LastMessage;
            Error(why.Length > 0 ? why : "The login didn't work (" + result + "). Please try again.");
        }
    }
}
