/*
 * Runtime item catalogue built from a ScriptableObject asset. Initialise registers the first asset
 * as the static database and fills a uid-to-resource-path dictionary from its serialized saveList.
 * The static accessors validate a uid, look up its path and load the item through Resources.Load
 * on each call. From the item they derive names, descriptions and icons through TextManager, or
 * read crafting figures out of its recipe entries. Recipe entries whose uid matches one of the
 * private Crafting constants carry those figures in their count field. Initialise must run before
 * any accessor is used.
 */
using UnityEngine;

using System.Collections.Generic;
using System.Diagnostics;

using Logging;
using WelreLia;

[System.Serializable]
public class GameItemDatabase : ScriptableObject
{
    /// <summary>
    /// Plain result bundle returned by GetItemData; its name and description are already localised.
    /// </summary>
    public class ItemData
    {
        public string name;
        public string description;
        public string icon;
    }

    /// <summary>
    /// Essential details for a recipe.
    /// </summary>
    public class RecipieEssentials
    {
        public int time;
        public int refinedEnergon;
        public int rawEnergon;
        public int refinementCount;
        public int defaultbatchsize;
    }

    /// <summary>
    /// One serialized catalogue row: PopulateDictionary keys on m_uid and stores m_itemPath as the
    /// Resources path, while m_unlockData is not read in this class.
    /// </summary>
    [System.Serializable]
    public class SaveItem
    {
        public string m_itemPath;
        public int m_uid;
        public ItemUnlockData m_unlockData;

        public SaveItem(string _itemPath, int _uid, ItemUnlockData _unlockData)
        {
            m_itemPath = _itemPath;
            m_uid = _uid;
            m_unlockData = _unlockData;
        }
    }

    /// <summary>
    /// Reserved recipe uids: a RecipeItem whose m_uid equals one of these holds the named crafting
    /// figure in m_count, as read by the recipe accessors below.
    /// </summary>
    private const int CraftingTimeUid = 808583169;
    private const int CraftingEnergonRawUid = 808583170;
    private const int CraftingEnergonRefinedUid = 808583171;
    private const int CraftingRefinementsUid = 808583172;
    private const int CraftingBatchUid = 808583173;

    private static GameItemDatabase s_gameItemDatabase;
    /// <summary>
    /// Filled by PopulateDictionary and exposed through the items property; it maps each uid to a
    /// Resources path, not to a loaded item.
    /// </summary>
    private Dictionary<int, string> _items;

    [SerializeField]
    public List<SaveItem> saveList;

    private static GameItemDatabase Get()
    {
        // Unity object truth test; while no database is set, every call logs the error and returns
        // null.
        if (s_gameItemDatabase)
        {
            return s_gameItemDatabase;
        }
        else
        {
            Logger.Error(GameLog.ITEMS, "No item database initialised");
        }
        return null;
    }

    public static string GetItemName(int uid)
    {
        if (CheckValid(uid))
        {
            // A valid uid that is missing from the catalogue makes GetItem return null, which
            // GetLocalisedName logs and turns into null.
            return GetLocalisedName(GetItem(uid));
        }

        return null;
    }

    public static string GetItemDescription(int uid)
    {
        if (CheckValid(uid))
        {
            return GetLocalisedDescription(GetItem(uid));
        }

        return null;
    }


    /// <summary>
    /// Returns null for a null item without logging; the int overload below does the logging for
    /// lookups that miss.
    /// </summary>
    public static ItemData GetItemData(IGameItem item)
    {
        if (item == null)
        {
            return null;
        }

        return new ItemData()
        {
            name = GameItemDatabase.GetLocalisedName(item),
            description = GameItemDatabase.GetLocalisedDescription(item),
            icon = item.GetIconName(),
        };
    }

    public static ItemData GetItemData(int uid)
    {
        if (CheckValid(uid))
        {
            IGameItem item = GetItem(uid);
            if (item != null)
            {
                return GetItemData(item);
            }

            Logger.Error(GameLog.ITEMS, "No item found for uid " + uid.ToString("X"));
        }

        return null;
    }

    private static string GetLocalisedName(IGameItem item)
    {
        if (item == null)
        {
            Logger.Error(GameLog.ITEMS, "item is null");
            return null;
        }
        else
        {
            return TextManager.Text(item.GetLocalisedNameTextID());
        }
    }
    private static string GetLocalisedDescription(IGameItem item)
    {
        if (item == null)
        {
            Logger.Error(GameLog.ITEMS, "item is null");
            return null;
        }
        else
        {
            return TextManager.Text(item.GetLocalisedDescriptionTextID());
        }
    }

    public static IGameItem[] GetItemsInSection(System.Type section)
    {
        int[] uids = (int[])WelreLia.UidUtils.GetUidSectionElements(section);
        IGameItem[] items = new IGameItem[uids.Length];
        int iCount = 0;

        // Walks every uid declared by the section type and keeps only those in the catalogue.
        // Example: a section of 5 uids of which 3 are catalogued fills slots 0 to 2, and the array
        // is then resized to length 3.
        for (int i = 0; i < uids.Length; ++i)
        {
            if (Contains(uids[i]))
            {
                items[iCount++] = GetItem(uids[i]);
            }
        }

        System.Array.Resize(ref items, iCount);
        return items;
    }

    public static T[] GetItemsInSection<T>(System.Type section)
    {
        // Each item is cast to T directly, so an item of another type in the section throws
        // InvalidCastException.
        return System.Array.ConvertAll(GetItemsInSection(section),(IGameItem item)=> (T)item);
    }

    public static bool Contains(int uid)
    {
        return s_gameItemDatabase._items.ContainsKey(uid);
    }

    public static string GetItemIcon(int uid)
    {
        if (CheckValid(uid))
        {
            IGameItem item = GetItem(uid);
            if (item == null)
            {
                Logger.Error(GameLog.ITEMS, "item is null");
                return null;
            }

            return item.GetIconName();
        }
        return null;
    }

    private static IGameItem ResourcesLoad(string itemResourcePath)
    {
        // Loads the asset at the stored path as IGameItem; if no asset of that type loads, the as
        // cast gives null.
        return UnityEngine.Resources.Load(itemResourcePath,typeof(IGameItem)) as IGameItem;
    }

    public static IGameItem GetItem(int uid)
    {
        string itemPath = null;
        if (CheckValid(uid))
        {
            var data = Get();
            // A valid uid that is not catalogued falls through to null without a log of its own.
            if (data && data.items.TryGetValue(uid, out itemPath))
            {
                return ResourcesLoad(itemPath);
            }
        }
        return null;
    }

    public static T GetItem<T>(int uid)
    {
        // Null passes through the cast unchanged for reference types; a catalogued item of the
        // wrong type throws InvalidCastException.
        return (T)GetItem(uid);
    }

    public static RecipeItem[] GetItemRecipe(int uid)
    {
        IGameItem item = GetItem(uid);
        if (item != null)
        {
            return item.GetRecipe();
        }
        return null;
    }

    public static int GetItemCraftTime(int uid)
    {
        RecipeItem[] recipe = GetItemRecipe(uid);

        if (recipe != null)
        {
            // Returns the first entry matching CraftingTimeUid; with no recipe or no such entry
            // the time is 0, and the two getters below follow the same pattern.
            for (int i = 0; i < recipe.Length; i++)
            {
                if (recipe[i].m_uid == CraftingTimeUid)
                {
                    return recipe[i].m_count;
                }
            }
        }

        return 0;
    }

    public static int GetItemRefinementCount(int uid)
    {
        RecipeItem[] recipe = GetItemRecipe(uid);

        if (recipe != null)
        {
            for (int i = 0; i < recipe.Length; i++)
            {
                if (recipe[i].m_uid == CraftingRefinementsUid)
                {
                    return recipe[i].m_count;
                }
            }
        }

        return 0;
    }

    public static int GetItemBatchSizeDefault(int uid)
    {
        RecipeItem[] recipe = GetItemRecipe(uid);

        if (recipe != null)
        {
            for (int i = 0; i < recipe.Length; i++)
            {
                if (recipe[i].m_uid == CraftingBatchUid)
                {
                    return recipe[i].m_count;
                }
            }
        }
        // if we havent returned by this point and the batch size is unavailable then 
        // the default batch size must be one
        return 1;
    }

    public static RecipieEssentials GetRecipieEssentials(int uid)
    {
        RecipeItem[] recipe = GetItemRecipe(uid);
        if (recipe != null)
        {
            // Defaults match the single-value getters: zeros, with batch size 1. Unlike them, a
            // later matching entry overwrites an earlier one. Example: entries of time 30, then an
            // ordinary item, then batch 4 give time 30 and batch 4, with the other figures left at
            // 0.
            RecipieEssentials essentials = new RecipieEssentials();
            essentials.time = 0;
            essentials.rawEnergon = 0;
            essentials.refinedEnergon = 0;
            essentials.refinementCount = 0;
            essentials.defaultbatchsize = 1;
            for (int i = 0; i < recipe.Length; i++)
            {
                if (recipe[i].m_uid == CraftingTimeUid)
                {
                    essentials.time = recipe[i].m_count;
                }
                else if (recipe[i].m_uid == CraftingEnergonRefinedUid)
                {
                    essentials.refinedEnergon = recipe[i].m_count;
                }
                else if (recipe[i].m_uid == CraftingEnergonRawUid)
                {
                    essentials.rawEnergon = recipe[i].m_count;
                }
                else if (recipe[i].m_uid == CraftingRefinementsUid)
                {
                    essentials.refinementCount = recipe[i].m_count;
                }
                else if (recipe[i].m_uid == CraftingBatchUid)
                {
                    essentials.defaultbatchsize = recipe[i].m_count;
                }
            }
            return essentials;
        }
        // No recipe yields null here, whereas the single-value getters fall back to 0 or 1.
        return null;
    }

    //Logs an message if the uid is invalid.
    private static bool CheckValid(int uid)
    {
        // Validity is decided by UidUtils alone, not by presence in the catalogue.
        bool b_Valid = UidUtils.IsUidValid(uid);
        if (!b_Valid)
        {
            Logger.Error(GameLog.ITEMS, "Passed uid is invalid - 0x" + uid.ToString("X"));
        }
        return b_Valid;
    }

    #region UgramLoader Accessors
    /// <summary>
    /// Returns the dictionary object itself, not a copy, and it is null until PopulateDictionary
    /// runs.
    /// </summary>
    public Dictionary<int, string> items { get { return _items; } }
    #endregion

    #region Debugging
    public static Dictionary<int, IGameItem> GetItemsByCategory(System.Enum category)
    {
        // Uses every uid of the category's section enum; a uid absent from the catalogue is
        // skipped.
        System.Array itemUids = UidUtils.GetUidSectionElements(category.GetType());
        Dictionary<int, IGameItem> itemsList = new Dictionary<int, IGameItem>();
        var data = Get();
        if (data)
        {
            foreach (int uid in itemUids)
            {
                string itemPath;
                if (data.items.TryGetValue(uid, out itemPath))
                {
                    // Loads each matching item eagerly, with one Resources.Load per catalogued
                    // uid.
                    itemsList.Add(uid, ResourcesLoad(itemPath));
                }
            }
        }
        return itemsList;
    }
    #endregion

    public void Initialise()
    {
        Logger.Info(GameLog.ITEMS, "item database - Initialise");

        // Only the first initialised asset becomes the static database; a later one still builds
        // its own dictionary, but the static accessors keep using the first.
        if (s_gameItemDatabase == null)
        {
            s_gameItemDatabase = this;
        }

        PopulateDictionary();
    }

    private void PopulateDictionary()
    {
        // A fresh dictionary is made on each call, so calling Initialise again rebuilds from
        // saveList and drops earlier entries.
        _items = new Dictionary<int, string>();
        Logger.InfoFormat(GameLog.ITEMS, "Database asset has {0} objects saved", saveList != null ? saveList.Count : 0);

        // A missing or empty saveList leaves an empty dictionary, so lookups miss rather than
        // throw.
        if (saveList == null || saveList.Count == 0)
        {
            Logger.Error(GameLog.ITEMS, "Database asset is empty!");
            return;
        }

        foreach (SaveItem i in saveList)
        {
            // Use SaveItem.m_uid as source of truth uid.
            // It uses int backing where IGameItem has done since restructure.
            int uid = i.m_uid;
            string path = i.m_itemPath;

            // Rows with an invalid uid are logged with their path and skipped.
            if (UidUtils.IsUidValid(uid))
            {
                AddItem(uid, path);
            }
            else
            {
                Logger.Error(GameLog.ITEMS, "Failed to load IGameItem at path " + path);
            }
        }
        Logger.InfoFormat(GameLog.ITEMS, "Added {0} items to item database runtime dictionary", _items.Count);
    }

    private void AddItem(int uid, string itemPath)
    {
        if (CheckValid(uid))
        {
            try
            {
                //test for repeat uids - this hsould be prevented by UID.
                if (_items.ContainsKey(uid))
                {
                    // The first path registered for a uid is kept; later rows with the same uid
                    // are logged and ignored.
                    Logger.Error(GameLog.ITEMS, "GameItemDatabase uid: 0x" + uid.ToString("X") + " already exists in dictionary. Item: " + _items[uid].ToString());
                }
                else
                {
                    _items.Add(uid, itemPath);
                }
            }
            catch (System.Exception e)
            {
                // The catch only logs, so one failing row does not stop the rest of saveList from
                // loading.
                Logger.ErrorFormat(GameLog.ITEMS, "Unable to add item {0} with UID 0x{1}", ResourcesLoad(itemPath), uid.ToString("X"));
                UnityEngine.Debug.LogException(e);
            }
        }
        else
        {
            Logger.Error(GameLog.ITEMS, "Item has invalid uid", ResourcesLoad(itemPath));
        }
    }
}

[System.Serializable]
public class RecipeItem
{
    /// <summary>
    /// m_uid is either a catalogue uid or one of the Crafting constants in GameItemDatabase, in
    /// which case m_count is read as that crafting figure.
    /// </summary>
    [ItemDB]
    public int m_uid;
    public int m_count;
}
