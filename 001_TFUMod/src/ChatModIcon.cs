using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace TFUMod
{
    // Puts the nameplate's moderator icon in front of chat lines that carry the text mark below, and in
    // front of our own lines when we're an admin (filters 2 and 3 excepted). The text mark is taken out
    // and the icon sits in its place.
    //
    // Turn off with "ChatModIcon": false in the config.
    public static class ChatModIcon
    {
        public const string Mark = "[FFE000][MOD][-] ";       // yellow (the mod icon's colour)
        private const string OldMark = "[FFB000][MOD][-] ";   // the old orange mark, for lines carried over from before this version
        private const string Room = "      ";                 // room for the icon at the start of the line

        private static readonly Color IconColour = new Color(1f, 0.88f, 0f, 1f); // same as the mod icon on nameplates
        private static readonly HashSet<int> done = new HashSet<int>();   // lines we've already looked at (by id)
        private static readonly List<Component> chatRoots = new List<Component>();
        private static float nextCheck;
        private static FieldInfo fLabel, fModIcon;
        private static FieldInfo fMessage;
        private static float nextMe;
        static string myName;
        static bool iAmAdmin;
        static bool looked;
        static UIAtlas atlas; static string sprite;
        static int errors;
        static bool allAdded;
        static int rootCount;
        static float nextChatLook;
        static int iconLooks;
        static float nextAllTry;
        static float nextIconLook;

        public static void Tick()
        {
            if (Config.IsServer || Time.time < nextCheck) return;
            nextCheck = Time.time + 0.25f;
            try
            {
                if (!looked)
                {
                    looked = true;
                    // Only if the chat lines still look the way this was written for; otherwise off.
                    fLabel = typeof(TUUIChatMessage).GetField("label", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    fMessage = typeof(TUUIChatMessage).GetField("message", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    fModIcon = typeof(TUUIPlayerNameplate).GetField("modIcon", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                    if (fLabel == null) Log.Info("Chat moderator icon: the chat lines aren't as expected - off");
                }
                if (fLabel == null) return;

                if (!allAdded) AddAllCommand();

                bool wanted = Config.GetBool("ChatModIcon", true);
                bool ready = wanted && (atlas != null || (Time.time >= nextIconLook && FindIcon()));

                // who am I (again every 2 s)
                if (Time.time >= nextMe) { nextMe = Time.time + 2f; WhoAmI(); }

                chatRoots.RemoveAll(r => r == null);
                // The root list is rescanned when it empties or when destroyed roots were dropped,
                // since either changes Count against rootCount; a lasting match means no scan, so
                // a chat window opened later is only found after one of the known ones goes away.
                if (chatRoots.Count == 0 || chatRoots.Count != rootCount)
                {
                    if (Time.time < nextChatLook) return;   // every 10 s while there's no chat window to look at
                    nextChatLook = Time.time + 10f;
                    foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(typeof(TUUIChat)))
                        if (o is Component && !chatRoots.Contains((Component)o)) chatRoots.Add((Component)o);
                    rootCount = chatRoots.Count;
                    if (chatRoots.Count == 0) return;
                }
                List<UnityEngine.Object> msgList = new List<UnityEngine.Object>();
                foreach (Component r in chatRoots) msgList.AddRange(r.GetComponentsInChildren<TUUIChatMessage>(true));
                foreach (UnityEngine.Object o in msgList.ToArray())
                {
                    TUUIChatMessage msg = o as TUUIChatMessage;
                    if (msg == null) continue;
                    int id = msg.GetInstanceID();
                    if (done.Contains(id)) continue;
                    UILabel lbl = fLabel.GetValue(msg) as UILabel;
                    if (lbl == null) continue;
                    string text = lbl.text;
                    if (string.IsNullOrEmpty(text)) continue;                 // not written yet; look again next time
                    if (!wanted) { done.Add(id); continue; }
                    // Lines with a mark are held back until the icon is found, so the mark is
                    // swapped for the icon rather than left as text; unmarked lines are settled at
                    // once, so our own lines shown before the icon is found never get it.
                    bool hadMark = text.IndexOf(Mark, StringComparison.Ordinal) >= 0 || text.IndexOf(OldMark, StringComparison.Ordinal) >= 0;
                    if (!ready && hadMark) continue;    // no icon for it yet, and it carries a mark: look again later
                    done.Add(id);
                    if (!ready) continue;
                    string found = Mark;
                    int di = text.IndexOf(found, StringComparison.Ordinal);
                    if (di < 0) { found = OldMark; di = text.IndexOf(found, StringComparison.Ordinal); }
                    if (di >= 0) text = text.Remove(di, found.Length);   // the text mark goes; the icon takes its place
                    else if (!Mine(msg)) continue;                       // unmarked and not ours: nothing to do
                    // A leading colour tag such as "[FFFFFF]" is skipped so the room goes after
                    // it; a closing bracket past index 9 is taken as part of the text, and the
                    // room goes at index 0.
                    int nameAt = text.StartsWith("[") && text.IndexOf(']') > 0 && text.IndexOf(']') <= 9 ? text.IndexOf(']') + 1 : 0;
                    lbl.text = text.Insert(nameAt, Room);    // room for the icon, after a leading colour tag
                    AddIcon(lbl);
                }
                // Instance ids of destroyed lines stay in the set, so it is emptied past 2000;
                // lines still shown are then looked at again, but the mark is gone and they are
                // only re-iconed if they are ours.
                if (done.Count > 2000) done.Clear();
            }
            catch (Exception e)
            {
                // Only the first five failures are logged, since Tick runs four times a second and
                // a failing step would fill the log.
                if (errors++ < 5) Log.Error("chat moderator icon", e);
            }
        }

        static void AddAllCommand()
        {
            if (Time.time < nextAllTry) return;
            nextAllTry = Time.time + 2f;
            UnityEngine.Object chat = UnityEngine.Object.FindObjectOfType(typeof(TUUIChat));
            if (chat == null) return;
            FieldInfo fDict = typeof(TUUIChat).GetField("chatCommandDictionary", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
            IDictionary dict = fDict != null ? fDict.GetValue(chat) as IDictionary : null;
            // An empty dictionary means the game hasn't filled its commands yet, so this is tried
            // again in 2 s instead of being marked done.
            if (dict == null || dict.Count == 0) return;
            allAdded = true;   // the game's commands are there: don't look again
            object allList = null;
            string existing = null;
            foreach (DictionaryEntry e in dict)
            {
                IList l = e.Value as IList;
                if (l == null || l.Count == 0) continue;
                FieldInfo fid = l[0].GetType().GetField("id", BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance);
                int id = fid != null ? Convert.ToInt32(fid.GetValue(l[0])) : 0;
                // A list whose first entry has id 5343 or 5344 already serves as the all command;
                // it is reused under the new keys rather than built again.
                if (id == 5343 || id == 5344) { allList = e.Value; existing = e.Key as string; break; }
            }
            if (allList == null)
            {
                Type sup = typeof(TUUIChat).Assembly.GetType("Cax");
                // Only the first constructor is tried, and only if it has four parameters, ordered
                // as the Invoke below expects; anything else leaves /all out.
                ConstructorInfo cc = sup != null ? sup.GetConstructors(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)[0] : null;
                if (cc == null || cc.GetParameters().Length != 4)
                { Log.Info("Chat: couldn't add /all (unexpected chat commands)"); return; }
                ParameterInfo[] ps = cc.GetParameters();
                object a = cc.Invoke(new object[] { Enum.ToObject(ps[0].ParameterType, 5343), Enum.ToObject(ps[1].ParameterType, 0), "all", "" });
                IList l = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(sup));
                l.Add(a);
                allList = l;
            }
            string[] keys = new string[] { "all", "All", "ALL" };
            // Keys already present are left alone, so a game command of the same name is never
            // replaced.
            foreach (string k in keys) if (!dict.Contains(k)) dict[k] = allList;
            Log.Info("Chat: /all added (both sides see it" + (existing != null ? "; same as the game's /" + existing : "") + ")");
        }

        static void WhoAmI()
        {
            try
            {
                if (!uLink.Network.isClient) { iAmAdmin = false; return; }
                GameObject reg = null;
                try { reg = GameObject.FindGameObjectWithTag("Registry"); }
                catch { }
                // Without a Registry object there is no server to be admin on, so the admin flag
                // is cleared.
                if (reg == null) { iAmAdmin = false; return; }   // no server here
                GameObject me = IGameUI.GetLocalUser();
                if (me == null) { iAmAdmin = false; return; }
                NetworkUserClientState ncs = me.GetComponent<NetworkUserClientState>();
                iAmAdmin = ncs != null && ncs.Character != null && ncs.Character.isAdmin;
                DisplayNameProviderClient d = me.GetComponent<DisplayNameProviderClient>();
                if (d != null && d.displayName != null) myName = d.displayName.DisplayNamePlain;
            }
            catch { }
        }

        static bool Mine(TUUIChatMessage msg)
        {
            if (!iAmAdmin || string.IsNullOrEmpty(myName) || fMessage == null) return false;
            ChatMessage m = fMessage.GetValue(msg) as ChatMessage;
            if (m == null || !string.Equals(m.fromString, myName, StringComparison.OrdinalIgnoreCase)) return false;
            int f = Convert.ToInt32(m.filter);   // the message's filter, read as int
            // Filters 2 and 3 never get the icon on our own lines.
            return f != 2 && f != 3;
        }

        static bool FindIcon()
        {
            iconLooks++;
            // With iconLooks counting from 1, the deep search runs on looks 1, 7, 13 and so on,
            // since it also finds inactive and not yet shown nameplates.
            bool deep = (iconLooks % 6) == 1;   // Resources.FindObjectsOfTypeAll every sixth time: nameplates inside scenes load later
            // Back-off: every 5 s for the first 11 looks, every 30 s up to the 29th, then every 5
            // minutes.
            nextIconLook = Time.time + (iconLooks < 12 ? 5f : iconLooks < 30 ? 30f : 300f);
            if (fModIcon == null) return false;
            foreach (UnityEngine.Object o in deep ? Resources.FindObjectsOfTypeAll(typeof(TUUIPlayerNameplate))
                                                  : UnityEngine.Object.FindObjectsOfType(typeof(TUUIPlayerNameplate)))
            {
                UISprite ic = fModIcon.GetValue(o) as UISprite;
                if (ic == null || ic.atlas == null || string.IsNullOrEmpty(ic.spriteName)) continue;
                atlas = ic.atlas; sprite = ic.spriteName;
                Log.Info("Chat moderator icon: using " + sprite + " from " + atlas.name);
                return true;
            }
            return false;
        }

        static void AddIcon(UILabel label)
        {
            // At least 10 units, so a tiny font still gives a visible icon.
            int size = Mathf.Max(10, label.fontSize);
            GameObject g = new GameObject("TFU_ChatModIcon")
            {
                layer = label.gameObject.layer,
                transform = { parent = label.transform, localScale = Vector3.one, localRotation = Quaternion.identity }
            };
            UISprite s = g.AddComponent<UISprite>();
            s.atlas = atlas; s.spriteName = sprite;
            s.pivot = UIWidget.Pivot.Left;         // centred on the first line
            s.width = size; s.height = size;       // square, so the icon keeps its shape
            s.depth = label.depth + 1;             // drawn above the label
            s.color = IconColour;

            Vector3[] c = label.localCorners;       // 0 = bottom-left, 1 = top-left
            // One unit in from the top-left corner and half the icon lower, so it sits in the room
            // left at the start of the first line.
            g.transform.localPosition = new Vector3(c[1].x + 1f, c[1].y - size * 0.5f, 0f);
        }
    }

    // Gives every pickup on the ground the effect below (twice a second; off with "EnergonEffects": false).
    public class EnergonFxWatcher : MonoBehaviour
    {
        float next;
        void Update()
        {
            if (Time.time < next) return;
            next = Time.time + 0.5f;
            if (!Config.GetBool("EnergonEffects", true)) return;
            foreach (object o in UnityEngine.Object.FindObjectsOfType(typeof(PickupComponent)))
            {
                PickupComponent p = o as PickupComponent;
                // The check keeps a pickup from getting a second EnergonFx on a later pass.
                if (p == null || p.GetComponent<EnergonFx>() != null) continue;
                p.gameObject.AddComponent<EnergonFx>();
            }
        }
    }

    // A hop up when it appears, a gentle bob at rest, then flying into you when you come close.
    public class EnergonFx : MonoBehaviour
    {
        Vector3 rest;
        float born;
        float pausedUntil;

        void Start()
        {
            rest = transform.position;
            born = Time.time;
            spin = UnityEngine.Random.Range(0f, 360f);
        }

        bool flying;
        bool hidden;
        float reachedAt = -1f;
        float spin, speed;

        void Update()
        {
            float land = Config.GetFloat("EnergonLandSeconds", 1.3f);
            float age = Time.time - born;
            spin += Time.deltaTime * 90f;

            // The hop: up and back down to where it lay, spinning fast.
            if (!flying && age < land)
            {
                float t = age / land;
                // 4t(1-t) is 0 at both ends and 1 at t = 0.5, so the pickup peaks at the full pop
                // height halfway through; with the defaults 9 units at 0.65 s.
                float hop = Config.GetFloat("EnergonPopHeight", 9f) * 4f * t * (1f - t);
                transform.position = rest + Vector3.up * hop;
                transform.rotation = Quaternion.Euler(0f, spin * 3f, 0f);
                return;
            }
            GameObject me = null;
            try { me = PlayerControlClient.localPlayer; }
            catch { }
            float near = Config.GetFloat("EnergonPickupRange", 7f);
            // Aimed 1.5 units above the player's position; the distance check below uses 1 unit.
            Vector3 mine = me != null ? me.transform.position + Vector3.up * 1.5f : Vector3.zero;
            // The range is measured from the rest point, not from where the pickup is now, so the
            // bob doesn't change when it starts flying.
            if (me != null && Time.time >= pausedUntil && Vector3.Distance(me.transform.position + Vector3.up, rest) <= near
                || flying && me != null)   // once it's on its way, it won't stop just because you move away
            {
                if (!flying) { flying = true; speed = Config.GetFloat("EnergonFlyStartSpeed", 6f); }
                // Accelerating all the way to the head.
                speed += Config.GetFloat("EnergonFlyAcceleration", 60f) * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, mine, speed * Time.deltaTime);
                if (Vector3.Distance(transform.position, mine) < 0.8f)
                {
                    // Hidden rather than destroyed: the game removes the object when it is really
                    // taken; if it is still here 2 s later the pick-up didn't happen.
                    if (!hidden) { Show(false); reachedAt = Time.time; }   // in the head - taken
                    else if (Time.time - reachedAt > 2f)                  // still here after 2 s: back to its place, and left alone for 3 s
                    {
                        // The 3 s pause stops it flying straight back into a player who is still
                        // standing close.
                        Show(true); flying = false; transform.position = rest; pausedUntil = Time.time + 3f;
                    }
                    else transform.position = mine;                       // hidden: stay in the head
                }
                return;
            }

            // Reached only when a flight ends without a local player, so the pickup is shown again
            // if it was hidden.
            if (flying) { flying = false; Show(true); }
            // At rest: a gentle bob around where it lay.
            transform.position = Vector3.Lerp(transform.position, rest + Vector3.up * (Mathf.Sin(Time.time * 2f + spin) * 0.15f), Time.deltaTime * 8f);
            transform.rotation = Quaternion.Euler(0f, spin, 0f);
        }

        void Show(bool on)
        {
            hidden = !on;
            foreach (Renderer r in GetComponentsInChildren<Renderer>())
                if (r != null) r.enabled = on;
        }
    }
}
