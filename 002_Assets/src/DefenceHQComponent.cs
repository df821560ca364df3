/*
 * Holds three ordered lists of link objects (top, middle and bottom paths), answers neighbour and
 * ownership queries over them, and tracks a shield flag derived from them. Start looks up the
 * Shield, WSI and TargetBox children and sends AllowBuilding with this object's faction to its own
 * components. It then shows the shield according to the cached flag, which starts false.
 * GetNextLink and GetPreviousLink search the top, middle and bottom lists in that order and return
 * the first neighbour found. Each Update, when m_useSheilds is set, recomputes the flag from the
 * paths and posts a faction-specific notification only when the flag flips.
 */
using System.Collections.Generic;
using UnityEngine;

public class DefenceHQComponent : MonoBehaviour
{
    GameObject m_shield;
    GameObject m_wsi;
    GameObject m_targetBox;
    bool m_hasShieldUp;
    public bool m_useSheilds = true;

    /// <summary>
    /// List order is path order for the link queries. Every non-null entry is expected to carry a
    /// BlueprintTrigger, because the lookup result is used without a check.
    /// </summary>
    public List<GameObject> m_topPath = new List<GameObject>();
    public List<GameObject> m_middlePath = new List<GameObject>();
    public List<GameObject> m_bottomPath = new List<GameObject>();

    /// <summary>
    /// Returns the flag cached by the last Update, not a fresh evaluation of the paths.
    /// </summary>
    public bool HasSheildUp()
    {
        return m_hasShieldUp;
    }

    void Start()
    {
        m_shield = GameObjectExtensions.FindChildGameObjectByName(this.gameObject, "Shield");
		m_wsi = GameObjectExtensions.FindChildGameObjectByName(this.gameObject, "WSI");
		m_targetBox = GameObjectExtensions.FindChildGameObjectByTag(this.gameObject, "TargetBox");

		if(!m_shield)
		{ Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Missing 'Shield' game object!"); }

		if(!m_wsi)
		{ Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Missing 'WSI' game object!"); }

		if(!m_targetBox)
		{ Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Missing 'TargetBox' game object!"); }

		this.SendMessage("AllowBuilding", FactionProvider.GetFaction(this.gameObject));

		m_shield.SetActive(m_hasShieldUp);
		m_wsi.SetActive(true);
		m_targetBox.SetActive(true);
    }


    /// <summary>
    /// Tries top, then middle, then bottom. A list where a is absent or last yields null, so the
    /// search moves on to the next list. Example: with top [A, B] and middle [B, C], GetNextLink(B)
    /// returns C, because B is last in top.
    /// </summary>
    public GameObject GetNextLink(GameObject a)
    {
        GameObject next = GetNextLink(a, m_topPath);

        if (!next)
        {
            next = GetNextLink(a, m_middlePath);
        }

        if (!next)
        {
            next = GetNextLink(a, m_bottomPath);
        }

        return next;
    }


    /// <summary>
    /// Returns the entry right after the first occurrence of a; the found flag makes the loop
    /// return on the following iteration. Example: [A, B, C] with a = B returns C, while a = C or a
    /// missing returns null.
    /// </summary>
    public GameObject GetNextLink(GameObject a, List<GameObject> b)
    {
        bool found = false;

        foreach (GameObject obj in b)
        {
            if (found)
            {
                return obj;
            }

            if (obj == a)
            {
                found = true;
            }
        }

        return null;
    }

    public GameObject GetPreviousLink(GameObject a)
    {
        GameObject prev = GetPreviousLink(a, m_topPath);

        if (!prev)
        {
            prev = GetPreviousLink(a, m_middlePath);
        }

        if (!prev)
        {
            prev = GetPreviousLink(a, m_bottomPath);
        }

        return prev;
    }

    /// <summary>
    /// Returns the entry just before the first occurrence of a. For the first entry lastFound is
    /// still null, so [A, B, C] with a = A gives null and a = C gives B.
    /// </summary>
    public GameObject GetPreviousLink(GameObject a, List<GameObject> b)
    {
        GameObject lastFound = null;

        foreach (GameObject obj in b)
        {
            if (obj == a)
            {
                return lastFound;
            }

            lastFound = obj;
        }

        return null;
    }


    public int GetNumberOfExtractionNodes()
    {
        int num = GetNumberOfExtractionNodes(m_topPath) + GetNumberOfExtractionNodes(m_middlePath) +
            GetNumberOfExtractionNodes(m_bottomPath);

        return num;
    }


    /// <summary>
    /// Counts entries whose blueprint currently has a built object of this object's faction.
    /// Unbuilt slots and slots held by another faction add nothing, and null entries are skipped.
    /// </summary>
    int GetNumberOfExtractionNodes(List<GameObject> a)
    {
        int count = 0;

        foreach (GameObject item in a)
        {
            if (item == null) { continue; }

            BlueprintTrigger bpTrigger = item.GetComponent<BlueprintTrigger>();
            GameObject builtObject = bpTrigger.GetBuiltObject();

            if ((builtObject) && (FactionProvider.GetFaction(builtObject) == FactionProvider.GetFaction(this.gameObject)))
            {
                count++;
            }
        }

        return count;
    }


    /// <summary>
    /// Returns the active state of the first entry, in list order, whose built object belongs to
    /// this faction; earlier unbuilt or other-faction entries are passed over. Example: [unbuilt,
    /// own inactive, own active] returns false from the second entry.
    /// </summary>
    bool HasFirstEntryBeenBuiltOn(List<GameObject> a)
    {
        foreach (GameObject item in a)
        {
            if (item == null)
            {
                Logging.Logger.Error(GameLog.GAME_COMPONENTS, "Item Null!", this.gameObject);
                continue;
            }

            BlueprintTrigger bpTrigger = item.GetComponent<BlueprintTrigger>();
            GameObject builtObject = bpTrigger.GetBuiltObject();

            if ((builtObject) && (FactionProvider.GetFaction(builtObject) == FactionProvider.GetFaction(this.gameObject)))
            {
                MOBAObjectComponent mobaObject = builtObject.GetComponent<MOBAObjectComponent>();
                return mobaObject.IsActive();
            }
        }

        return false;
    }


    void Update()
    {
        if (!m_useSheilds) { return; }


        // One path is enough to raise the shield; evaluation stops at the first path that reports
        // true.
        bool hasShieldUp = HasFirstEntryBeenBuiltOn(m_topPath) || HasFirstEntryBeenBuiltOn(m_middlePath) || HasFirstEntryBeenBuiltOn(m_bottomPath);


        // Acting only on a change keeps the notification from being posted every frame.
        if (hasShieldUp != m_hasShieldUp)
        {
            m_hasShieldUp = hasShieldUp;

            Faction faction = FactionProvider.GetFaction(this.gameObject);
            if (m_hasShieldUp)
            {
                // Any faction other than AUTOBOT gets the Decepticon texts.
                TextID topic = faction == Faction.AUTOBOT ? TextID.DEFENSE_SHIELD_ONLINE_AUTO : TextID.DEFENSE_SHIELD_ONLINE_DECEPT;
                TextID message = faction == Faction.AUTOBOT ? TextID.DEFENSE_SHIELD_ONLINE_AUTO_DESC : TextID.DEFENSE_SHIELD_ONLINE_DECEPT_DESC;

                IGameUI.PrimaryNotification(topic, message, 3, null, null, null, TUUINotification.PriorityLevel.Low);
            }
            else
            {
                TextID topic = faction == Faction.AUTOBOT ? TextID.DEFENSE_SHIELD_OFFLINE_AUTO : TextID.DEFENSE_SHIELD_OFFLINE_DECEPT;
                TextID message = faction == Faction.AUTOBOT ? TextID.DEFENSE_SHIELD_OFFLINE_AUTO_DESC : TextID.DEFENSE_SHIELD_OFFLINE_DECEPT_DESC;

                IGameUI.PrimaryNotification(topic, message, 3, null, null, null, TUUINotification.PriorityLevel.Low);
            }
        }
    }
}
