using System;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// AutoLogin = true: logs in at once with UserName, Password and Faction from tfu_mod.ini,
    /// through the client's own login, without a login screen. An empty Password uses the one
    /// remembered for that account. A refused login opens the mod's login window with the reason.
    /// </summary>
    public static class AutoLogin
    {
        public static void Begin(ClientApplication app)
        {
            string user = Config.Get("UserName", "Player").Trim();
            Faction side = Side();
            Log.Info("Auto login as '" + user + "' (" + side + ") - server " + Hooks.GameServerAddress());
            LogIn(app, user, Config.Get("Password", ""), side,
                delegate(LoginSuccessData result) { Log.Info("Auto login accepted"); },
                delegate(LoginResult result)
                {
                    Log.Info("Auto login refused (" + result + ") - showing the login window");
                    LoginPanel.Show(app);
                });
        }

        /// <summary>The Faction setting: AUTOBOT or DECEPTICON; anything else is AUTOBOT.</summary>
        public static Faction Side()
        {
            try
            {
                Faction f = (Faction)Enum.Parse(typeof(Faction), Config.Get("Faction", "AUTOBOT").Trim(), true);
                if (f == Faction.AUTOBOT || f == Faction.DECEPTICON)
                {
                    return f;
                }
            }
            catch
            {
            }
            return Faction.AUTOBOT;
        }

        /// <summary>
        /// The client's own email login (ClientApplication.EmailLogin, as the game's login screen
        /// calls it) to the game server of Hooks.GameServerAddress. The side goes in the client's
        /// parameters, where the client takes it after the login instead of showing its faction
        /// screen.
        /// </summary>
        public static void LogIn(ClientApplication app, string email, string password, Faction side,
            Action<LoginSuccessData> onSuccess, Action<LoginResult> onFailure)
        {
            if (ClientLoader.Instance != null && ClientLoader.Instance.clientParameters != null)
            {
                ClientLoader.Instance.clientParameters.selectedFaction = side;
            }
            // A fresh login's answer; a refusal by the account service sets it again.
            AccountClient.LastMessage = "";
            app.EmailLogin(Hooks.GameServerAddress(), email, password, LoginMode.HARD, onSuccess, onFailure);
        }
    }
}
