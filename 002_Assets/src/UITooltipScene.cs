/*
 * Shows one tooltip at a time for the tooltip scene whose ID matches tooltipSceneID. A matching
 * TUUITooltipSceneEvent either opens the scene and fills a tooltip widget, or closes the scene. A
 * new tooltip is instantiated from the prefab table only when none exists or the requested type
 * differs; otherwise the existing widget is reused and only its data, initiator and offsets are
 * replaced. Disabling destroys the widget and asks TUUIRoot to disable the parent layer on the
 * next frame.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;
using System;
using Logging;


public class UITooltipScene : MonoBehaviour
{
    /// <summary>
    /// Maps a tooltip type to its prefab; the first entry with a matching type and a non-null
    /// prefab is used.
    /// </summary>
    [Serializable]
    public class TooltipPrefab
    {
        public TUUITooltipType type;
        public GameObject prefab;
    }

    /// <summary>
    /// Only events carrying this ID are handled, so several scenes can share the same event type.
    /// </summary>
    public int                          tooltipSceneID;

    TUUITooltipWidget                   m_currentTooltip;
    /// <summary>
    /// Remembered so an event with keepCurrentInitiator can keep the earlier anchor.
    /// </summary>
    GameObject lastInitiator;
    
    [SerializeField]
    TooltipPrefab[]                     m_prefabs;

    void Awake()
    {
        EventDispatcher.instance.AddEventListener<TUUITooltipSceneEvent>(this, TUUIEventHandler_ShowTooltip);
    }

    void OnDestroy()
    {
        EventDispatcher.instance.RemoveEventListener<TUUITooltipSceneEvent>(TUUIEventHandler_ShowTooltip);
    }

    void OnDisable()
    {
        if (m_currentTooltip != null)
        {
            // Destroyed on disable, so the next show event instantiates a fresh tooltip.
            GameObject.Destroy(m_currentTooltip.gameObject);

            m_currentTooltip = null;
        }
        TUUIRoot.instance.DisableLayerNextFrame(this.transform.parent);
    }

    void TUUIEventHandler_ShowTooltip(TUUITooltipSceneEvent a_event)
    {
        if (a_event.tooltipSceneID == tooltipSceneID)               // Check the scene ID matches
        {
            if (a_event.show)
            {
                if (a_event.initiator)
                {
                    // Sent on every show event with an initiator, even when the current tooltip is
                    // reused.
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene(gameObject.name, gameObject.transform.parent));

                    if (m_currentTooltip == null || 
                        m_currentTooltip.type != a_event.type)
                    {
                        TooltipPrefab tooltipPrefabToSpawn = null;
                        for (int i = 0; i < m_prefabs.Length; i++)
				        {
                            TooltipPrefab prefab = m_prefabs[i];
                            if (prefab != null &&
                                prefab.type == a_event.type &&
                                prefab.prefab != null)
                            {
                                tooltipPrefabToSpawn = prefab;
                                break;
                            }
                        }

                        if ( tooltipPrefabToSpawn != null )
                        {
                            GameObject tooltipObject = null;
                            GameObject tooltipPrefab = tooltipPrefabToSpawn.prefab;
                            if (tooltipPrefab != null)
                            {
                                tooltipObject = Instantiate(tooltipPrefab) as GameObject;
                            }

                            if (tooltipObject != null)
                            {
                                // The old tooltip is destroyed only after a new instance exists,
                                // so a failed instantiate leaves it in place.
                                if (m_currentTooltip != null)
                                {
                                    GameObject.Destroy(m_currentTooltip.gameObject);
                                }

                                m_currentTooltip = tooltipObject.GetComponent<TUUITooltipWidget>();
                                // A prefab without the widget is discarded and m_currentTooltip
                                // stays null, so the setup below is skipped.
                                if (m_currentTooltip == null)
                                {
                                    Logger.Error(UILog.UI_SCENES, "UITooltipScene created tooltip " + tooltipObject.name + " does not have TUUITooltipWidget component");
                                    GameObject.Destroy(tooltipObject);
                                }
                                else
                                {
                                    // Parented under this scene with unit scale and zero position
                                    // and rotation.
                                    tooltipObject.transform.parent = transform;
                                    tooltipObject.transform.localScale = Vector3.one;
                                    tooltipObject.transform.localPosition = Vector3.zero;
                                    tooltipObject.transform.localRotation = new Quaternion();
                                }
                            }
                        }
                        else
                        {
                            Logger.Error(UILog.UI_SCENES, "UITooltipScene There is no prefab for tooltip type " + a_event.type);
                        }
                    }

                    if (m_currentTooltip != null)
                    {
                        m_currentTooltip.dataStoreStrings = null;

                        if (!a_event.keepCurrentInitiator)
                        {
                            m_currentTooltip.initiator = a_event.initiator;
                            lastInitiator = a_event.initiator;
                        }
                        else
                        {
                            // Keeps the earlier initiator, but the object takes the new
                            // initiator's name and is repositioned.
                            m_currentTooltip.initiator = lastInitiator;
                            
                            m_currentTooltip.gameObject.name = a_event.initiator.name;

                            m_currentTooltip.Reposition();
                        }

                        m_currentTooltip.dataStoreStrings = a_event.dataStoreStrings;
                        m_currentTooltip.type = a_event.type;

                        // Offsets are copied from every event, including reused tooltips.
                        m_currentTooltip.m_xOffset = a_event.m_xOffset;
                        m_currentTooltip.m_yOffset = a_event.m_yOffset;
                    }
                }
                else
                {
                    // Close scene
                    EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gameObject));
                }
            }
            else
            {
                // Close scene
                EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_CloseScene(gameObject));
            }
        }
    }
}
