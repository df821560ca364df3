/*
 * A single shared store of typed UI values addressed by dot-separated paths. Each segment but the
 * last names a nested category, a field holding a Hashtable, and the last names a typed leaf
 * field. SetValue writes, GetValue reads, and AddListener registers change callbacks; all of them
 * walk the path through _GetValueField, which creates missing entries only for the adding calls. A
 * path holds one value type at a time. CleanCategory resets leaves to default and notifies their
 * listeners, RemoveCategory drops whole entries, and the debug methods flatten the tree into text
 * lines. The global aliases let other code use several other names for this class.
 */
global using DataStore = TUUIDataStore;
global using DataBindingManager = TUUIDataStore;
global using DataContextStore = TUUIDataStore;
global using DataStoreManager = TUUIDataStore;
global using UiDataStore = TUUIDataStore;
global using GuiDataManager = TUUIDataStore;
global using CrossSceneData = TUUIDataStore;
global using UIDataBinder = TUUIDataStore;
global using TUUIDataModel = TUUIDataStore;
global using BlackboardClient = TUUIDataStore;
global using UIDataset = TUUIDataStore;
global using UIPropertyStore = TUUIDataStore;
global using UIDataStore = TUUIDataStore;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Logging;

public class TUUIDataStore
{

    # region Singleton Methods
    /// <summary>
    /// Created on first read of instance and never cleared here, so every caller shares one tree of
    /// values and listeners.
    /// </summary>
    private static TUUIDataStore instanceInternal = null;
    public static TUUIDataStore instance
    {
        get
        {
            if (instanceInternal == null)
                instanceInternal = new TUUIDataStore();

            return instanceInternal;
	}
    }
    # endregion

    #region Fields
    /// <summary>
    /// Root category. Its Hashtable starts null and is created on the first path walk, even a
    /// read-only one; until then the debug dumps return at once.
    /// </summary>
    private TUUIDataStoreField<Hashtable> _data = new TUUIDataStoreField<Hashtable>();
    #endregion

    #region Access Methods
    /// <summary>
    /// Looks up one segment in a category. A missing key gives null from the Hashtable indexer, and
    /// an entry of another field type fails the as-cast; both return null unless inAdd is set. With
    /// inAdd a new empty field replaces whatever was there, dropping the old entry and its
    /// listeners. The warning is logged only when an entry of another type was overwritten.
    /// </summary>
    private TUUIDataStoreField<_T> _GetOrAddField<_T>(string inPath, TUUIDataStoreField<Hashtable> inTable, bool inAdd)
    {
        object field = inTable.value[inPath];
        TUUIDataStoreField<_T> fieldT = (field != null) ? field as TUUIDataStoreField<_T> : null;
        
        if ((fieldT == null) && inAdd)
        {
            fieldT = new TUUIDataStoreField<_T>();
            inTable.value[inPath] = fieldT;
            
            if (field != null)
            {
                Logger.Warning(UILog.EVENTS, "DataStore Category=" + inPath + " contains more than one parameter type!");
            }
        }
        
        return fieldT;
    }
    
    /// <summary>
    /// For "a.b.c", "a" and "b" are categories and "c" is the typed leaf. Without inAdd, a missing
    /// category ends the walk and null is returned.
    /// </summary>
    private TUUIDataStoreField<_T> _GetValueField<_T>(string inPath, bool inAdd = false)
    {
        string[] tokens = inPath.Split('.');
        int count = tokens.Length;
        TUUIDataStoreField<Hashtable> inTable = _data;
        TUUIDataStoreField<_T> field = null;
        
        foreach (string token in tokens)
        {
            // An earlier category lookup failed without inAdd, so the remaining segments are
            // skipped and null is returned.
            if (inTable == null) { break; }
            if (inTable.value == null) { inTable.value = new Hashtable(); }
            
            // Example, SetValue<int>("hud.score", 5) on an empty store: count 2→1 makes "hud" a
            // new category, then count 1→0 makes "score" an int leaf inside hud's table.
            if (--count > 0)
            {
                TUUIDataStoreField<Hashtable> newField = _GetOrAddField<Hashtable>(token, inTable, inAdd);
                inTable = newField;
            }
            else
            {
                field = _GetOrAddField<_T>(token, inTable, inAdd);
            }
        }
        
        return field;
    }
    
    /// <summary>
    /// 
    /// Creates a new category if it does not exists.
    /// Categories are "." delimited.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="inListener"></param>
    public void AddListener<_T>(string inPath, TUUIDataStoreField<_T>.OnValueChanged<_T> inListener)
    {
        TUUIDataStoreField<_T> field = _GetValueField<_T>(inPath, true);
        
        if (field != null)
        {
            // SetValue and CleanValue skip notification while this list is still null.
            if (field.listeners == null) { field.listeners = new List<TUUIDataStoreField<_T>.OnValueChanged<_T>>(); }
            
            // Contains uses delegate equality, so a new delegate for the same method and target
            // counts as already registered and is not called again.
            if (!field.listeners.Contains(inListener))
            {
                field.listeners.Add(inListener);
                // Called once at registration with the current value as both old and new, so the
                // subscriber syncs at once; on a fresh leaf this is default(_T).
                inListener(field.value, field.value);
            }
        }
    }
    
    /// <summary>
    /// 
    /// Categories are "." delimited.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="inListener"></param>
    public void RemoveListener<_T>(string inPath, TUUIDataStoreField<_T>.OnValueChanged<_T> inListener)
    {
        // No inAdd: an unknown path or a leaf of another type is a silent no-op.
        TUUIDataStoreField<_T> field = _GetValueField<_T>(inPath);
        
        if (field != null)
        {
            if (field.listeners != null)
            {
                field.listeners.Remove(inListener);
            }
        }
    }
    
    /// <summary>
    /// 
    /// Categories are "." delimited.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    public _T GetValue<_T>(string inPath)
    {
        // A missing path or a leaf of another type gives default(_T), which looks the same as a
        // stored default.
        TUUIDataStoreField<_T> field = _GetValueField<_T>(inPath);
        return (field != null) ? field.value : default(_T);
    }
    
    /// <summary>
    /// 
    /// Creates a new category if it does not exists.
    /// Categories are "." delimited.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    /// <param name="inValue"></param>
    public void SetValue<_T>(string inPath, _T inValue)
    {
        // If a leaf of another type exists here, it is replaced and its listeners are not called.
        TUUIDataStoreField<_T> field = _GetValueField<_T>(inPath, true);
        
        if (field != null)
        {
            _T oldValue = field.value;
            field.value = inValue;
            
            // Listeners run on every call, even when inValue equals the old value.
            if (field.listeners != null)
            {
                // A copy is iterated, so a listener may add or remove listeners on this same path
                // during the loop.
                foreach (TUUIDataStoreField<_T>.OnValueChanged<_T> listener in field.listeners.ToList())
                {
                    listener(oldValue, inValue);
                }
            }
        }
    }
    
    /// <summary>
    /// 
    /// Removes a category by setting its member variable to null
    /// Categories are "." delimited.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    public void RemoveCategory(string inPath)
    {
        // Walks without creating entries. A missing or non-category segment makes inTable null,
        // and the remaining segments then do nothing.
        string[] tokens = inPath.Split('.');
        int count = tokens.Length;
        TUUIDataStoreField<Hashtable> inTable = _data;
        
        foreach (string token in tokens)
        {
            if (inTable != null && inTable.value != null)
            {
                if (--count > 0)
                {
                    TUUIDataStoreField<Hashtable> newField = _GetOrAddField<Hashtable>(token, inTable, false);
                    inTable = newField;
                }
                else
                {
                    // The key stays with a null value. Later walks treat it as missing, and adding
                    // calls create a fresh entry there. Listeners in the removed subtree are not
                    // notified.
                    inTable.value[token] = null;
                }
            }
        }
    }
    
    /// <summary>
    /// 
    /// Resets all of the listeners to their default values.
    /// Does not remove the listeners.
    /// 
    /// </summary>
    /// <param name="inPath"></param>
    public void CleanCategory(string inPath)
    {
        string[] tokens = inPath.Split('.');
        int count = tokens.Length;
        TUUIDataStoreField<Hashtable> inTable = _data;
        
        foreach (string token in tokens)
        {
            if (inTable != null && inTable.value != null)
            {
                if (--count > 0)
                {
                    TUUIDataStoreField<Hashtable> newField = _GetOrAddField<Hashtable>(token, inTable, false);
                    inTable = newField;
                }
                else
                {
                    object obj = inTable.value[token];
                    // The category test must come first, because a category field is also a
                    // TUUIDataStoreBaseField. Calling CleanValue on it would null its table
                    // instead of resetting the leaves inside.
                    TUUIDataStoreField<Hashtable> newField = obj as TUUIDataStoreField<Hashtable>;
                    
                    if (newField != null) { CleanField(newField); }
                    else
                    {
                        TUUIDataStoreBaseField newFieldByte = obj as TUUIDataStoreBaseField;
                    
                        if (newFieldByte != null) newFieldByte.CleanValue();
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// 
    /// Helper function
    /// 
    /// </summary>
    /// <param name="inTable"></param>
    private void CleanField(TUUIDataStoreField<Hashtable> inTable)
    {
        // Recurses through nested categories and resets every leaf, each notifying its listeners
        // with (old value, default).
        Hashtable table = inTable.value;
        foreach (string subKey in table.Keys)
        {
            object obj = table[subKey];
            TUUIDataStoreField<Hashtable> newField = obj as TUUIDataStoreField<Hashtable>;
            
            if (newField != null) { CleanField(newField); }
            else
            {
                TUUIDataStoreBaseField newFieldByte = obj as TUUIDataStoreBaseField;
            
                if (newFieldByte != null) newFieldByte.CleanValue();
            }
        }
    }

    /// <summary>
    /// 
    /// Build a sorted list of our current UI data store strings
    /// for debugging purposes.
    /// 
    /// </summary>
    private List<string> m_uiList;
    /// <summary>
    /// Replaces m_uiList on every call; GetUIDataStoreStrings needs that list to exist first.
    /// </summary>
    public List<string> DebugGetUIDataStoreStrings()
    {
        m_uiList = new List<string>();

        GetUIDataStoreStrings();

        return m_uiList;
    }

    private void GetUIDataStoreStrings()
    {
        _DumpStrings(string.Empty, _data.value);
        m_uiList.Sort(SortByName);
    }

    public static int SortByName(string a, string b)
    {
        return String.Compare(a,b);
    }

    /// <summary>
    /// Builds each entry's full path, so key "score" under "hud" becomes "hud.score", giving a line
    /// such as "(int)hud.score = 5". Only string, int, bool, float and Color leaves add a line.
    /// Categories with a table are recursed into, and other leaf types or null entries add nothing.
    /// </summary>
    private void _DumpStrings(string inCategory, Hashtable inTable)
    {
        if (inTable == null) { return; }
        
        foreach (string key in inTable.Keys)
        {
            string curCategory = key;
            if (inCategory != string.Empty) { curCategory = inCategory + "." + key; }
            object obj = inTable[key];
            
            if (obj is TUUIDataStoreBaseField)
            {
                TUUIDataStoreField<string> field = obj as TUUIDataStoreField<string>;
                if (field != null)
                    m_uiList.Add("(string)" + curCategory + " = \"" + field.value + "\"");

                TUUIDataStoreField<int> field2 = obj as TUUIDataStoreField<int>;
                if (field2 != null)
                    m_uiList.Add("(int)" + curCategory + " = " + field2.value);

                TUUIDataStoreField<bool> field3 = obj as TUUIDataStoreField<bool>;
                if (field3 != null)
                    m_uiList.Add("(bool)" + curCategory + " = " + field3.value);

                TUUIDataStoreField<float> field4 = obj as TUUIDataStoreField<float>;
                if (field4 != null)
                    m_uiList.Add("(float)" + curCategory + " = " + field4.value);

                TUUIDataStoreField<UnityEngine.Color> field5 = obj as TUUIDataStoreField<UnityEngine.Color>;
                if (field5 != null)
                    m_uiList.Add("(Color)" + curCategory + " = " + field5.value);
            }
            
            TUUIDataStoreField<Hashtable> newField = obj as TUUIDataStoreField<Hashtable>;
            
            if ((newField != null) && (newField.value != null))
            {
                _DumpStrings(curCategory, newField.value);
            }
        }
    }

    /// <summary>
    /// 
    /// Debugger
    /// 
    /// </summary>
    public void DebugDump()
    {
        _Dump(string.Empty, _data.value);
    }

    /// <summary>
    /// Same traversal and formatting as _DumpStrings, but each line goes to the warning log in
    /// table order, unsorted.
    /// </summary>
    private void _Dump(string inCategory, Hashtable inTable)
    {
        if (inTable == null) { return; }

        foreach (string key in inTable.Keys)
        {
            string curCategory = key;
            if (inCategory != string.Empty) { curCategory = inCategory + "." + key; }
            object obj = inTable[key];
            
            if (obj is TUUIDataStoreBaseField)
            {
                TUUIDataStoreField<string> field = obj as TUUIDataStoreField<string>;
                if (field != null)
                    Logger.Warning(UILog.EVENTS, "(string)"+ curCategory + " = \"" + field.value + "\"");

                TUUIDataStoreField<int> field2 = obj as TUUIDataStoreField<int>;
                if (field2 != null)
                    Logger.Warning(UILog.EVENTS, "(int)"+ curCategory + " = " + field2.value);

                TUUIDataStoreField<bool> field3 = obj as TUUIDataStoreField<bool>;
                if (field3 != null)
                    Logger.Warning(UILog.EVENTS, "(bool)"+ curCategory + " = " + field3.value);

                TUUIDataStoreField<float> field4 = obj as TUUIDataStoreField<float>;
                if (field4 != null)
                    Logger.Warning(UILog.EVENTS, "(float)"+ curCategory + " = " + field4.value);

                TUUIDataStoreField<UnityEngine.Color> field5 = obj as TUUIDataStoreField<UnityEngine.Color>;
                if (field5 != null)
                    Logger.Warning(UILog.EVENTS, "(Color)"+ curCategory + " = " + field5.value);
            }
            
            TUUIDataStoreField<Hashtable> newField = obj as TUUIDataStoreField<Hashtable>;
            
            if ((newField != null) && (newField.value != null))
            {
                _Dump(curCategory, newField.value);
            }
        }
    }
    #endregion

    #region Data Stor Classes

    /// <summary>
    /// Lets the clean methods reset a leaf without knowing its value type.
    /// </summary>
    public abstract class TUUIDataStoreBaseField
    {
        public abstract void CleanValue();
    }

    public class TUUIDataStoreField<T> : TUUIDataStoreBaseField
    {
        public T value;

        public delegate void OnValueChanged<T1>(T1 oldValue, T1 newValue);
        public List<OnValueChanged<T>> listeners;

        /// <summary>
        /// Notifies even when the value was already default. Iterating a copy lets listeners add or
        /// remove themselves during the loop.
        /// </summary>
        public override void CleanValue()
        {
            T oldValue = value;
            value = default(T);

            if (listeners != null)
            {
                foreach (OnValueChanged<T> listener in listeners.ToList())
                {
                    listener(oldValue,value);
                }
            }
        }
    }
    #endregion
}
