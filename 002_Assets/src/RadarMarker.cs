/*
 * Places and maintains a minimap icon for the object it sits on. Start waits for the streamed
 * prefabs to load and fills any unset ally, enemy, group or death prefab from the MiniMapCamera.
 * It then spawns a marker under the object tagged RadarObjects. Each Update puts the marker at the
 * owner's position at height m_layer when the owner is within the scaled camera radius; otherwise
 * it pins the marker to the edge of that radius around the local player and shows the off-screen
 * child. Update also swaps the prefab when death, grouping or faction changes, and disabling or
 * destroying the component destroys the marker.
 */
using System.Collections;
using Fabric;
using UnityEngine;
public class RadarMarker : MonoBehaviour
{
    /// <summary>
    /// Turns the minimap camera's orthographic size into the radius used both for the in-view test
    /// and for pinning off-screen markers; an orthographic size of 40 gives a radius of 35.
    /// </summary>
    const float orthoModifier = 0.875f;
    /// <summary>
    /// Prefab fields in streamed group 0; Start waits on PrefabAssetStreamer for group 0 before
    /// reading any of them.
    /// </summary>
    [StreamedAsset((ushort)0)]
    public GameObject m_allyPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_enemyPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_groupPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_deathPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_autobotPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_decepticonPrefab;
    [StreamedAsset((ushort)0)]
    public GameObject m_neutralPrefab;
    /// <summary>
    /// When set, ChoosePrefab picks a prefab by the owner's own faction instead of by ally versus
    /// enemy relative to the local player.
    /// </summary>
    public bool useFactionPrefabs;
    /// <summary>
    /// Start disables the component after building the marker, which destroys the marker until the
    /// component is enabled again; OnDisable can run twice here because the first call clears
    /// m_createdobj.
    /// </summary>
    public bool startDisabled;
    /// <summary>
    /// Y coordinate given to the marker by each Update; CreateMarker spawns it at y 0 instead.
    /// </summary>
    public int m_layer;
    public bool ignoreLOSChecks;
    /// <summary>
    /// When set, an owner outside the in-view radius hides both proxy children instead of being
    /// pinned to the edge, and Update returns before the death, group and faction checks.
    /// </summary>
    public bool shortRange;
    /// <summary>
    /// Turns an in-view marker to the main camera's heading, keeping yaw and roll and zeroing
    /// pitch.
    /// </summary>
    public bool m_fixedRotation;
    /// <summary>
    /// Off-screen counterpart of m_fixedRotation; when clear, the off-screen child is turned along
    /// the bearing from the main camera to the owner instead.
    /// </summary>
    public bool m_offScreenFixedRotation;
    /// <summary>
    /// The spawned marker instance, replaced by CreateMarker and destroyed on disable or destroy.
    /// </summary>
    public GameObject m_createdobj;
    /// <summary>
    /// Fetched again by each CreateMarker and may be absent; without it an off-screen owner gets no
    /// marker update at all.
    /// </summary>
    internal RadarMarkerProxyControl radarMarkerProxyControl;
    GameObject m_rootobj;
    Transform m_cameraTrans;
    MiniMapCamera m_miniMapCamera;
    GameObject localPlayer;
    /// <summary>
    /// Refreshed every Update from NetworkUserSingleton; before the first Update it holds the
    /// default Faction value, which ChoosePrefab still compares against.
    /// </summary>
    Faction localPlayerFaction;
    Faction faction;
    HealthComponent healthComponent;
    /// <summary>
    /// Prefab the current marker came from; Update compares against it so a marker is rebuilt only
    /// when the wanted prefab changes.
    /// </summary>
    GameObject currentPrefab;
    bool isGrouped;
    DisplayNameProviderClient displayNameComponent;
    GroupingUserClient groupingUser;
    /// <summary>
    /// LateUpdate copies the minimap icon scale only while this is true; RadarPulseMarker.SetSize
    /// clears it.
    /// </summary>
    public bool m_allowScaleUpdates = true;
    /// <summary>
    /// CheckGroup needs this provider to look up group membership; until it is set the owner never
    /// counts as grouped.
    /// </summary>
    void OnDisplayName(DisplayNameProviderClient a)
    {
        this.displayNameComponent = a;
    }
    IEnumerator Start()
    {
        // Waits 0.1 seconds, then polls each frame until streamed group 0 has loaded, because the
        // prefab fields are read below.
        yield return new WaitForSeconds(0.1f);
        while (!PrefabAssetStreamer.AssetsAreLoaded(this, 0))
        {
            yield return null;
        }
        this.groupingUser = IGameUI.GetGroupingUser();
        this.m_rootobj = GameObject.FindWithTag("RadarObjects");
        var miniMapObj = GameObject.Find("MiniMapCamera");
        if (miniMapObj != null)
        {
            this.m_miniMapCamera = miniMapObj.GetComponent<MiniMapCamera>();
        }
        else
        {
            this.m_miniMapCamera = null;
        }
        // Only prefabs left unset take the camera's defaults; the autobot, decepticon and neutral
        // prefabs have no fallback.
        if (this.m_miniMapCamera != null)
        {
            if (!this.m_allyPrefab)
            {
                this.m_allyPrefab = this.m_miniMapCamera.m_allyPrefab;
            }
            if (!this.m_enemyPrefab)
            {
                this.m_enemyPrefab = this.m_miniMapCamera.m_enemyPrefab;
            }
            if (!this.m_groupPrefab)
            {
                this.m_groupPrefab = this.m_miniMapCamera.m_GroupPrefab;
            }
            if (!this.m_deathPrefab)
            {
                this.m_deathPrefab = this.m_miniMapCamera.m_deathPrefab;
            }
        }
        this.faction = FactionProvider.GetFaction(gameObject, false);
        // This first choice is made before Update has read the local player's faction; Update
        // rebuilds the marker once the chosen prefab differs.
        this.CreateMarker(this.ChoosePrefab());
        if (this.m_miniMapCamera && this.m_miniMapCamera.m_minimapOrientation == null)
        {
            this.m_miniMapCamera.m_minimapOrientation = GameObject.Find("MinimapOrientation");
        }
        if (this.startDisabled)
        {
            this.enabled = false;
            this.OnDisable();
        }
    }
    /// <summary>
    /// Destroys any existing marker. If the RadarObjects root was found, it instantiates prefab a
    /// at the owner's x and z with y 0 and a's local rotation, parents it to the root and caches
    /// its proxy. Without a root nothing is created and currentPrefab is left unchanged.
    /// </summary>
    void CreateMarker(GameObject a)
    {
        if (this.m_createdobj && this.m_createdobj)
        {
            GameObject.Destroy(this.m_createdobj);
        }
        if (this.m_rootobj)
        {
            var position = transform.position;
            position.y = 0;
            var locRotation = a.transform.localRotation;
            this.m_createdobj = Instantiate(a, position, locRotation) as GameObject;
            this.currentPrefab = a;
            if (this.m_createdobj)
            {
                this.m_createdobj.transform.parent = this.m_rootobj.transform;
                this.radarMarkerProxyControl = this.m_createdobj.GetComponent<RadarMarkerProxyControl>();
            }
        }
    }
    /// <summary>
    /// True only for another object tagged Player whose normalised display name is in the local
    /// user's group; any missing provider or grouping user gives false.
    /// </summary>
    bool CheckGroup()
    {
        if (!this.displayNameComponent)
        {
            return false;
        }
        if (!this.groupingUser)
        {
            return false;
        }
        if (this.gameObject == this.localPlayer)
        {
            return false;
        }
        if (this.gameObject.tag != "Player")
        {
            return false;
        }
        if (this.groupingUser.InGroup && this.groupingUser.IsInGroupWith(this.displayNameComponent.displayName.DisplayNameNormalised))
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Does nothing without a marker. The first frame that finds no local player only caches it and
    /// returns, and no frame does any work until both the main camera and the minimap camera exist.
    /// </summary>
    void Update()
    {
        if (this.m_createdobj)
        {
            if (!this.localPlayer)
            {
                this.localPlayer = PlayerControlClient.localPlayer;
                return;
            }
            if (Camera.main == null || this.m_miniMapCamera == null)
            {
                return;
            }
            this.localPlayerFaction = RegistrySingleton<NetworkUserSingleton>.instance.GetFaction(true);
            float orthoSize = this.m_miniMapCamera.camera.orthographicSize * orthoModifier;
            var point = Vector3.zero;
            point = this.transform.position;
            point.y = m_layer;
            // CheckInView also writes the measured distance onto the proxy.
            if (this.CheckInView())
            {
                this.m_createdobj.transform.position = point;
                if (this.m_fixedRotation)
                {
                    var rot = Camera.main.transform.rotation.eulerAngles;
                    rot.x = 0;
                    Quaternion quat = Quaternion.Euler(rot);
                    this.m_createdobj.transform.rotation = quat;
                }
                if (this.radarMarkerProxyControl)
                {
                    if (this.radarMarkerProxyControl.onScreen)
                    {
                        this.radarMarkerProxyControl.onScreen.SetActive(true);
                    }
                    if (this.radarMarkerProxyControl.offScreen)
                    {
                        this.radarMarkerProxyControl.offScreen.SetActive(false);
                    }
                }
            }
            else
            {
                if (this.shortRange)
                {
                    if (this.radarMarkerProxyControl)
                    {
                        if (this.radarMarkerProxyControl.onScreen)
                        {
                            this.radarMarkerProxyControl.onScreen.SetActive(false);
                        }
                        if (this.radarMarkerProxyControl.offScreen)
                        {
                            this.radarMarkerProxyControl.offScreen.SetActive(false);
                        }
                    }
                    return;
                }
                if (this.radarMarkerProxyControl)
                {
                    if (this.m_offScreenFixedRotation)
                    {
                        var rot = Camera.main.transform.rotation.eulerAngles;
                        rot.x = 0;
                        Quaternion quat = Quaternion.Euler(rot);
                        this.m_createdobj.transform.rotation = quat;
                    }
                    else
                    {
                        // Bearing from the main camera to the owner, along which AlignToDir turns
                        // the off-screen child.
                        var diffBearing = this.gameObject.transform.position - Camera.main.transform.position;
                        if (this.radarMarkerProxyControl.offScreen)
                        {
                            this.radarMarkerProxyControl.offScreen.transform.rotation = diffBearing.AlignToDir();
                        }
                    }
                    // Off-screen markers sit on the circle of radius orthoSize around the local
                    // player, toward the owner: with the player at (0, 0, 0), the owner at (100,
                    // 0, 0), m_layer 0 and a radius of 35, the marker lands at (35, 0, 0).
                    var dir = (point - this.localPlayer.transform.position).normalized;
                    dir *= orthoSize;
                    var newpos = this.localPlayer.transform.position + dir;
                    newpos.y = m_layer;
                    this.m_createdobj.transform.position = newpos;
                    if (this.radarMarkerProxyControl.onScreen)
                    {
                        this.radarMarkerProxyControl.onScreen.SetActive(false);
                    }
                    if (this.radarMarkerProxyControl.offScreen)
                    {
                        this.radarMarkerProxyControl.offScreen.SetActive(true);
                    }
                }
            }
            // Priority order: a dead owner of the local player's faction shows the death marker,
            // then a grouped player shows the group marker, and otherwise ChoosePrefab decides.
            // Each branch rebuilds only when the prefab differs.
            this.isGrouped = this.CheckGroup();
            if (this.faction == this.localPlayerFaction)
            {
                if (!this.healthComponent)
                {
                    this.healthComponent = GetComponent<HealthComponent>();
                }
                if (this.healthComponent && this.healthComponent.Health <= 0)
                {
                    if (this.currentPrefab != this.m_deathPrefab)
                    {
                        this.CreateMarker(this.m_deathPrefab);
                    }
                    return;
                }
            }
            if (this.isGrouped)
            {
                if (this.currentPrefab != this.m_groupPrefab)
                {
                    this.CreateMarker(this.m_groupPrefab);
                }
                return;
            }
            var prefab = this.ChoosePrefab();
            if (this.currentPrefab != prefab)
            {
                this.CreateMarker(prefab);
            }
        }
    }
    void LateUpdate()
    {
        if(m_allowScaleUpdates)
        {
            if (this.m_createdobj && this.m_miniMapCamera != null)
            {
                m_createdobj.transform.localScale = m_miniMapCamera.GetIconScale();
            }
        }
    }
    void OnDestroy()
    {
        if (this.m_createdobj && this.m_createdobj)
        {
            GameObject.Destroy(this.m_createdobj);
            this.m_createdobj = null;
        }
    }
    /// <summary>
    /// Compares the flat x-z distance between the minimap camera and the owner with the scaled
    /// radius, ignoring height. With an orthographic size of 40, an owner 30 units away is in view
    /// and one exactly 35 away is not.
    /// </summary>
    bool CheckInView()
    {
        var camPos = this.m_miniMapCamera.transform.position;
        float orthoSize = this.m_miniMapCamera.camera.orthographicSize * orthoModifier;
        var pos = gameObject.transform.position;
        var distance = Vector2.Distance(new Vector2(camPos.x, camPos.z), new Vector2(pos.x, pos.z));
        if (this.radarMarkerProxyControl)
        {
            this.radarMarkerProxyControl.distance = distance;
        }
        if (distance < orthoSize)
        {
            return true;
        }
        return false;
    }
    /// <summary>
    /// Reads faction again on each call. With useFactionPrefabs, any faction other than AUTOBOT and
    /// DECEPTICON, UNKNOWN included, gets the neutral prefab; otherwise a faction equal to the
    /// local player's gets the ally prefab and any other faction the enemy prefab.
    /// </summary>
    GameObject ChoosePrefab()
    {
        this.faction = FactionProvider.GetFaction(this.gameObject, false);
        if (this.useFactionPrefabs)
        {
            if (this.faction == Faction.AUTOBOT)
            {
                return this.m_autobotPrefab;
            }
            else if (this.faction == Faction.DECEPTICON)
            {
                return this.m_decepticonPrefab;
            }
            else
            {
                return this.m_neutralPrefab;
            }
        }
        else
        {
            if (this.faction == this.localPlayerFaction)
            {
                return this.m_allyPrefab;
            }
            else
            {
                return this.m_enemyPrefab;
            }
        }
    }
    /// <summary>
    /// Rebuilds the marker after a disable. On the first enable this runs before Start has found
    /// the root, so CreateMarker creates nothing then.
    /// </summary>
    void OnEnable()
    {
        if (!this.m_createdobj)
        {
            this.CreateMarker(this.ChoosePrefab());
        }
    }
    /// <summary>
    /// Clearing the reference lets OnEnable know to rebuild and makes a second call do nothing.
    /// </summary>
    void OnDisable()
    {
        if (this.m_createdobj && this.m_createdobj)
        {
            GameObject.Destroy(this.m_createdobj);
            this.m_createdobj = null;
        }
    }
}
