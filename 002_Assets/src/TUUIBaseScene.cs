/*
 * Gives UI scenes a fixed lifecycle: TUUIBaseScene seals Unity's Start, Update and OnDestroy and
 * forwards each to an Internal hook that subclasses override. Start may clear the scene's data
 * store category, then tries to fetch the owner network user and its MTX provider, and Update
 * keeps retrying until that succeeds. Update also closes the scene through an event once its named
 * dependency scene is no longer open. Properties are stored under keys formed from category, a dot
 * and the path.
 */
using System;
using UnityEngine;

public abstract class TUUIBaseSceneInterface : MonoBehaviour
{
    protected abstract void InternalUpdate();
    protected abstract void InternalStart();
    protected abstract void InternalOnDestroy();

    protected abstract void Update();
    protected abstract void Start();
    protected abstract void OnDestroy();
}

public class TUUIBaseScene : TUUIBaseSceneInterface
{
    public static bool isInGame { get { return TUUIRoot.instance != null; } }

    private bool m_initialised = false;
    /// <summary>
    /// When true, Start clears this scene's category in the data store before initialising.
    /// </summary>
    protected bool m_cleanCategory = true;
    [SerializeField]
    private string m_category;

    public string category
    {
        get { return m_category; }
        set { m_category = value; }
    }

    private MTXProviderClient m_mtx; public MTXProviderClient mtx { get { return m_mtx; } }
    private NetworkUserClient m_netUser; public NetworkUserClient netUser { get { return m_netUser; } }
    private bool m_bNetworkUserErrorShown = false;

    protected override void InternalUpdate()
    {
    }

    protected override void InternalStart()
    {
    }

    protected override void InternalOnDestroy()
    {
    }

    protected override sealed void Start()
    {
        if (m_cleanCategory)
            TUUIDataStore.instance.CleanCategory(category);
        // A failure here is not final; Update calls Initialise again each frame until it returns
        // true.
        m_initialised = Initialise();
        InternalStart();
    }

    /// <summary>
    /// Returns true only when both the network user and its MTX provider component are found; each
    /// is kept once found, so retries look up only what is still missing.
    /// </summary>
    protected bool Initialise()
    {
        if (m_netUser == null)
        {
            try
            {
                m_netUser = RegistrySingleton<NetworkUserSingleton>.instance.OwnerNetworkUser;
            }
            catch (Exception e)
            {
                if (!m_bNetworkUserErrorShown)
                {
                    Logging.Logger.Warning<UILog>(UILog.INTERNAL, "Network user is null! " + e.ToString());
                }

                // Set after the first failure so the warning is logged once, not on every retry.
                m_bNetworkUserErrorShown = true;
            }
        }

        if (m_netUser == null)
            return false;

        if (m_mtx == null)
            m_mtx = m_netUser.gameObject.GetComponent<MTXProviderClient>();

        if (m_mtx == null)
            return false;

        return true;
    }

    protected override sealed void Update()
    {
        if (!m_initialised && Initialise())
            m_initialised = true;

        // The close event is dispatched on every Update for as long as this scene still exists
        // after its dependency closed; TUUIRoot.instance must exist whenever a dependency is set.
        if (!string.IsNullOrEmpty(m_SceneDependency) && (!TUUIRoot.instance.IsSceneOpened(m_SceneDependency, true)))
        {
            Debug.Log("Auto Closing UISCENE: " + this.gameObject.name + " - Dependency: " + m_SceneDependency + " has been closed...");
            EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(this.gameObject, true), true);
        }

        InternalUpdate();
    }

    public string m_SceneDependency = null;

    private static void SetProperty<T>(string category, string path, T value)
    {
        if (!string.IsNullOrEmpty(category))
        {
            TUUIDataStore.instance.SetValue<T>(category + "." + path, value);
        }
        else
        {
            Logging.Logger.Warning<UILog>(UILog.INTERNAL, "SetProperty: Scene category is invalid! path=" + path);
        }
    }

    /// <summary>
    /// With change set, the store is written only when the current value differs by object.Equals:
    /// storing 5 over 5 is skipped, while without change every call writes.
    /// </summary>
    protected void SetProperty<T>(string _path, T value, bool change = false)
    {
        if (!change || !object.Equals(this.GetProperty<T>(m_category, _path), value))
            SetProperty<T>(m_category, _path, value);
    }

    protected T GetProperty<T>(string category, string path)
    {
        if (!string.IsNullOrEmpty(category))
        {
            T cachedValue = TUUIDataStore.instance.GetValue<T>(category + "." + path);
            return cachedValue;
        }
        else
        {
            // An empty category logs a warning and returns default(T), such as 0 or null.
            Logging.Logger.Warning<UILog>(UILog.INTERNAL, "GetProperty: Scene category is invalid! path=" + path);
            return default(T);
        }
    }

    protected T GetProperty<T>(string path)
    {
        return GetProperty<T>(m_category, path);
    }

    protected sealed override void OnDestroy()
    {
        InternalOnDestroy();
    }
}
