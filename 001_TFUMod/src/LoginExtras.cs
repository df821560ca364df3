/*
 * Adds two things to the game's login screen when this component starts on an object above it.
 * Start finds the game's buttons by name under this transform and rewires "Forgot Password?" by
 * reflection. It then copies that button, centres the copy and points it at the account settings
 * window. OnGUI draws a "Remember my password" box under the password field. The box is placed by
 * projecting points near that field through the camera that renders it, and each click is saved to
 * AccountClient.Remember. LateUpdate puts back the copied button's text for the first three
 * seconds.
 */
using System;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    /// <summary>
    /// Adds two extras to the game's own login screen:
    ///
    ///  - an "Account settings" link below "Forgot Password?", which
    ///    opens the account settings window;
    ///  - a "Remember my password" tick box. When a login has been
    ///    remembered, its details are filled in on the login form.
    ///
    /// The game's buttons send a message named by their functionName
    /// field. The new button is a copy of "Forgot Password?" with that
    /// field pointed at a method of its own.
    /// </summary>
    public class LoginExtras : MonoBehaviour
    {
        private UILabel newLabel;
        /// <summary>
        /// Real time is used, so a changed time scale does not shorten the three-second window.
        /// </summary>
        private float keepTextUntil;
        private Transform password;
        private GUIStyle tick;
        private bool remember;
        private static Texture2D boxEdge, boxFill, boxTick;

        void Start()
        {
            try
            {
                Transform forgot = Find(transform, "ForgottonPasswordButton");
                Transform create = Find(transform, "CreateAccountButton");
                if (forgot == null)
                {
                    Log.Info("Login screen: no Forgot Password button found");
                    return;
                }

                // Point the existing button at our own handler.
                SetMessage(forgot.gameObject, "TFUForgotPassword");

                password = Find(transform, "Password");
                // The stored choice sets the box's starting state. Each click in OnGUI writes it
                // back.
                remember = AccountClient.Remember;
                if (AccountClient.HasRemembered)
                {
                    FillRemembered();
                }

                // The copy is made after SetMessage, so it starts with the new handler name, and
                // the second SetMessage call then replaces that name.
                GameObject row = (GameObject)Instantiate(forgot.gameObject);
                row.name = "TFUAccountSettingsButton";
                row.transform.parent = forgot.parent;
                row.transform.localScale = forgot.localScale;
                row.transform.localRotation = forgot.localRotation;
                // Below the Forgot Password button, centred between the
                // two buttons.
                float centreX = create != null
                    ? (create.localPosition.x + forgot.localPosition.x) / 2f : 0f;
                // Example: with the buttons at x = -120 and x = 80, the copy goes to x = -20, 34
                // units below "Forgot Password?".
                float gap = 34f;
                row.transform.localPosition = new Vector3(
                    centreX, forgot.localPosition.y - gap, forgot.localPosition.z);
                SetMessage(row, "TFUAccountSettings");
                Centre(row, create, forgot);

                newLabel = row.GetComponentInChildren<UILabel>();
                if (newLabel != null)
                {
                    newLabel.text = "Account settings";
                }
                // Measured from Start; LateUpdate stops rewriting the label after this time.
                keepTextUntil = Time.realtimeSinceStartup + 3f;

                Log.Info("Login screen: Account settings link added");
            }
            catch (Exception e)
            {
                Log.Error("login screen extras", e);
            }
        }

        private void FillRemembered()
        {
            // Each write has its own try, so one failure does not stop the writes after it.
            try
            {
                TUUIDataStore.instance.SetValue<string>("Login.EmailAddress", AccountClient.RememberedEmail);
            }
            catch
            {
            }
            try
            {
                TUUIDataStore.instance.SetValue<string>("Login.Password", "tfu-remembered");
            }
            catch
            {
            }
            try
            {
                UIInput pw = password != null ? password.GetComponent<UIInput>() : null;
                if (pw != null)
                {
                    pw.value = "tfu-remembered";
                }
                Transform email = Find(transform, "EmailAddress");
                UIInput em = email != null ? email.GetComponent<UIInput>() : null;
                // The email field is filled only when it is empty, so text already typed there is
                // kept.
                if (em != null && string.IsNullOrEmpty(em.value))
                {
                    em.value = AccountClient.RememberedEmail;
                }
            }
            catch (Exception e)
            {
                Log.Error("remembered login", e);
            }
            Log.Info("Login screen: remembered login filled in for " + AccountClient.RememberedEmail);
        }

        private static Texture2D Px(Color c)
        {
            Texture2D t = new Texture2D(1, 1);
            t.SetPixel(0, 0, c);
            t.Apply();
            t.hideFlags = HideFlags.HideAndDontSave;
            return t;
        }

        // The tick box is drawn with OnGUI, under the password field.
        void OnGUI()
        {
            // Nothing is drawn while the password field is hidden, the sign-up panel is open or
            // any account window is showing, so the box never shows through those screens.
            if (password == null || !password.gameObject.activeInHierarchy
                || SignUpPanel.Open || AccountWindow.Showing > 0)
            {
                return;
            }
            Camera cam = null;
            foreach (Camera c in Camera.allCameras)
            {
                // Picks the first camera whose culling mask includes the password field's layer,
                // since only that camera gives its real screen position.
                if (c != null && (c.cullingMask & (1 << password.gameObject.layer)) != 0)
                {
                    cam = c;
                    break;
                }
            }
            if (cam == null)
            {
                return;
            }

            // On screen corners of the box: right under the password
            // row, at the same left edge as that row.
            Vector3 left = cam.WorldToScreenPoint(password.TransformPoint(new Vector3(-200f, -60f, 0f)));
            Vector3 right = cam.WorldToScreenPoint(password.TransformPoint(new Vector3(200f, -60f, 0f)));
            // Two points 400 local units apart give the scale. Example: if they land 600 pixels
            // apart, s = 1.5, so the box is 45 pixels, the gap 18 and the font 33. The scale never
            // goes below 0.5.
            float s = Mathf.Max(0.5f, Mathf.Abs(right.x - left.x) / 400f);
            float size = Mathf.Round(30f * s);
            float gap = Mathf.Round(12f * s);
            float x = left.x;
            // WorldToScreenPoint counts y from the bottom of the screen and GUI counts from the
            // top, so y is flipped.
            float y = Screen.height - left.y;

            if (boxEdge == null)
            {
                boxEdge = Px(new Color(0.55f, 0.75f, 0.85f));
                boxFill = Px(new Color(0.05f, 0.07f, 0.09f));
                boxTick = Px(new Color(0.95f, 0.75f, 0.2f));
            }
            if (tick == null)
            {
                tick = new GUIStyle(GUI.skin.label);
                tick.alignment = TextAnchor.MiddleLeft;
                tick.normal.textColor = new Color(0.88f, 0.92f, 0.96f);
            }
            tick.fontSize = Mathf.RoundToInt(22f * s);

            GUI.depth = 10;
            GUI.DrawTexture(new Rect(x, y, size, size), boxEdge);
            // The border is at least 2 pixels. The dark fill inside it leaves an outline of the
            // edge colour.
            float m = Mathf.Max(2f, Mathf.Round(2f * s));
            GUI.DrawTexture(new Rect(x + m, y + m, size - 2 * m, size - 2 * m), boxFill);
            if (remember)
            {
                // The tick is inset by a quarter of the box on each side. Example: a 30-pixel box
                // gives an inset of 8 and a 14-pixel tick.
                float t = Mathf.Round(size * 0.25f);
                GUI.DrawTexture(new Rect(x + t, y + t, size - 2 * t, size - 2 * t), boxTick);
            }
            GUI.Label(new Rect(x + size + gap, y - 2f, 420f * s, size + 4f),
                "Remember my password", tick);

            Event e = Event.current;
            // The clickable area covers the box, the gap and the measured label text plus 6
            // pixels, so clicking the words also toggles the box.
            Rect hit = new Rect(x, y - 2f, size + gap + tick.CalcSize(
                new GUIContent("Remember my password")).x + 6f, size + 4f);
            if (e.type == EventType.MouseDown && e.button == 0 && hit.Contains(e.mousePosition))
            {
                remember = !remember;
                AccountClient.Remember = remember;
                Log.Info("Remember my password: " + (remember ? "on" : "off"));
                // Consuming the click stops other GUI code in this pass from also handling it.
                e.Use();
            }
        }

        // The game may rewrite the copied label's text shortly after
        // Start; keep ours in place for a few seconds.
        void LateUpdate()
        {
            if (newLabel == null || Time.realtimeSinceStartup > keepTextUntil)
            {
                return;
            }
            if (newLabel.text != "Account settings")
            {
                newLabel.text = "Account settings";
            }
        }

        /// <summary>
        /// Depth-first search that checks a node before its children. It returns the first match,
        /// so a duplicate name deeper or later in the tree is never found.
        /// </summary>
        private static Transform Find(Transform t, string name)
        {
            if (t.name == name)
            {
                return t;
            }
            for (int i = 0; i < t.childCount; i++)
            {
                Transform c = Find(t.GetChild(i), name);
                if (c != null)
                {
                    return c;
                }
            }
            return null;
        }

        /// <summary>
        /// Points every behaviour on a button that has a string
        /// "functionName" field at another handler.
        /// </summary>
        private static void SetMessage(GameObject button, string function)
        {
            foreach (MonoBehaviour m in button.GetComponents<MonoBehaviour>())
            {
                if (m == null)
                {
                    continue;
                }
                FieldInfo fn = m.GetType().GetField("functionName",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                // Only string fields are written, so a same-named field of another type is left
                // alone.
                if (fn != null && fn.FieldType == typeof(string))
                {
                    fn.SetValue(m, function);
                }
            }
        }

        // Centres the copy by its left and right anchors. The anchor
        // types are reached by reflection: any behaviour with a
        // "leftAnchor" and "rightAnchor" whose values have an int
        // "absolute" field is moved, then asked to reset and update.
        private static void Centre(GameObject copy, Transform create, Transform forgot)
        {
            foreach (MonoBehaviour m in copy.GetComponents<MonoBehaviour>())
            {
                if (m == null)
                {
                    continue;
                }
                Type t = m.GetType();
                FieldInfo lf = t.GetField("leftAnchor",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                FieldInfo rf = t.GetField("rightAnchor",
                    BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                if (lf == null || rf == null)
                {
                    continue;
                }
                // Both anchors must be present. A behaviour that lacks either one is skipped.
                object l = lf.GetValue(m), r = rf.GetValue(m);
                if (l == null || r == null)
                {
                    continue;
                }
                // The "absolute" field is looked up on the left anchor's type and used to read and
                // write both anchors.
                FieldInfo lo = l.GetType().GetField("absolute");
                if (lo == null)
                {
                    continue;
                }
                int x0 = (int)lo.GetValue(l);
                // Keeps the copy's width and moves it about 2. Example: -80 and 60 give a
                // half-width of 70, so the anchors become -68 and 72.
                int width = ((int)lo.GetValue(r) - x0) / 2;
                int center = 2;
                lo.SetValue(l, center - width);
                lo.SetValue(r, center + width);
                // ResetAnchors runs before UpdateAnchors. Either one is skipped if the type lacks
                // a parameterless method of that name, and their exceptions are swallowed.
                foreach (string name in new string[] { "ResetAnchors", "UpdateAnchors" })
                {
                    MethodInfo mi = t.GetMethod(name,
                        BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance,
                        null, Type.EmptyTypes, null);
                    if (mi != null)
                    {
                        try { mi.Invoke(m, null); } catch { }
                    }
                }
            }
        }

        /// <summary>
        /// The method can stay private because it is reached by name through the message the
        /// rewired button sends.
        /// </summary>
        private void TFUForgotPassword()
        {
            StartCoroutine(ForgotPasswordPanel.Begin(this));
        }

        private void TFUAccountSettings()
        {
            AccountSettingsPanel.Show();
        }
    }
}
