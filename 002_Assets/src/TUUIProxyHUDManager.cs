/*
 * Creates one on-screen proxy HUD object for each ProxyHUDComponent and keeps a list of them. At
 * Start it picks up the components already in the scene and subscribes to ProxyHUDInitialisedEvent
 * for later ones. Both paths share one add method, which skips duplicates, spawns a child from the
 * prefab, copies the draw distances and owner into it, and registers it with its component.
 * RemoveProxyHUDInstance destroys an instance and drops it from the list. Every frame the current
 * target info is fetched again.
 */
using Assets.Scripts.Game.Events.HUD.NPC;
using System.Collections.Generic;
using UnityEngine;
using Logging;

public class TUUIProxyHUDManager : MonoBehaviour
{
    [SerializeField] public GameObject proxyHUDInstancePrefab;

    /// <summary>
    /// The three distances are copied into each instance only when it is created, so changing them
    /// later leaves existing instances unchanged.
    /// </summary>
    public float maxDrawDistance;
    public float maxLongDrawDistance;
    public float maxLOSDrawDistance;
    public UiTargetInfo currentUITargetInfo;
    // common things we will need
    public Camera UiCamera;
    public GroupingUserClient groupingUser;

    public MultiPointRaycast multiPointRaycastComponent;

    /// <summary>
    /// Holds at most one entry per ProxyHUDComponent, matched by reference in the add method.
    /// </summary>
    private List<TUUIProxyHUDInstance> proxyHUDInstances = new List<TUUIProxyHUDInstance>();

    void Start()
    {
        if (!UiCamera)
        {
            UiCamera = GameObjectExtensions.GetComponentInParents<UICamera>(gameObject, true).camera;
        }
        // Camera.main must exist at Start or this line throws.
        multiPointRaycastComponent = UnityEngine.Camera.main.gameObject.AddComponent<MultiPointRaycast>();
        groupingUser = IGameUI.GetGroupingUser();
        // The listener is registered before the scene scan, so a component reported by both paths
        // is caught by the duplicate check.
        EventDispatcher.instance.AddEventListener<ProxyHUDInitialisedEvent>(this, AddProxyHUDInstance);
        ProxyHUDComponent[] container = (ProxyHUDComponent[])FindObjectsOfType(typeof(ProxyHUDComponent));
        foreach (ProxyHUDComponent container2 in container)
        {
            AddProxyHUDInstance(container2, container2.gameObject);
        }
    }

    void OnDestroy()
    {
        // Unsubscribing stops the dispatcher from calling into a destroyed manager.
        EventDispatcher.instance.RemoveEventListener<ProxyHUDInitialisedEvent>(AddProxyHUDInstance);
    }

    // event driven function, game specific will be notified when a target UI has been registered.
    private void AddProxyHUDInstance(ProxyHUDInitialisedEvent evt)
    {
        AddProxyHUDInstance(evt.proxyHUDComponent, evt.ownerObject);
    }

    private void AddProxyHUDInstance(ProxyHUDComponent _proxyHUDComponent, GameObject _ownerObject)
    {
        if (_proxyHUDComponent == null)
        {
            Logger.Error(
                UILog.HUD,
                "_proxyHUDComponent argument is null",
                this);
            return;
        }

        if (_ownerObject == null)
        {
            Logger.Error(
                UILog.HUD,
                "ownerObject argument is null",
                this);
            return;
        }

        // If we already have an instance of this proxy hud don't add another instance
        TUUIProxyHUDInstance _proxyHUDInstance = proxyHUDInstances.Find(
        delegate (TUUIProxyHUDInstance entry)
        {
            return entry.GetProxyHUDComponent() == _proxyHUDComponent;
        });

        if (_proxyHUDInstance != null)
        {
            Logger.Info(
                UILog.HUD,
                "A proxy HUD already exists for " + _proxyHUDComponent + " a new one will not be added");
            return;
        }

        GameObject newObject = this.gameObject.AddChild(proxyHUDInstancePrefab);
        // For example, an owner named "Guard" yields "Guard_ProxyHUDInstance".
        newObject.name = _ownerObject.name + "_ProxyHUDInstance";

        TUUIProxyHUDInstance proxyHUDInstance = newObject.GetComponent<TUUIProxyHUDInstance>();
        proxyHUDInstances.Add(proxyHUDInstance);

        proxyHUDInstance.SetProxyHUDComponent(_proxyHUDComponent);
        proxyHUDInstance.SetMaxDrawDistance(maxDrawDistance);
        proxyHUDInstance.SetMaxLongDrawDistance(maxLongDrawDistance);
        proxyHUDInstance.SetMaxLOSDrawDistance(maxLOSDrawDistance);
        proxyHUDInstance.SetProxyHUDManager(this);
        proxyHUDInstance.SetProxyOwner(_ownerObject);

        // Registration comes last, so the component receives a fully configured instance.
        _proxyHUDComponent.RegisterUI(proxyHUDInstance);
    }

    // update our list of registered game UI elements
    public void RemoveProxyHUDInstance(TUUIProxyHUDInstance _proxyHUDInstance)
    {
        // Destroy takes effect at the end of the frame, while the list entry is removed
        // immediately.
        Destroy(_proxyHUDInstance.gameObject);

        proxyHUDInstances.Remove(_proxyHUDInstance);
    }

    void Update()
    {

        currentUITargetInfo = IGameUI.GetUITargetInfo();
    }
}
