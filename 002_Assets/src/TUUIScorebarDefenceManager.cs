/*
 * Builds and refreshes the original Defence scorebar. Start picks a lane layout prefab from the
 * defence map status. Update writes both factions' energon pools and the map's remaining pool into
 * labels. The score labels and counter panel are hidden from the Inspector, so other code assigns
 * them, and Update writes nothing until the counter label has been found.
 */
using Fabric;
using UnityEngine;

using Jboy;
using Logging;

using WelreLia;
using uLobby;
using talneria;

public class TUUIScorebarDefenceManager : MonoBehaviour
{
    public GameObject singleLanePrefab;
    public GameObject tripleLanePrefab;

    [HideInInspector]
    public UILabel autobotScoreLabelComponent;
    [HideInInspector]
    public UILabel decepticonScoreLabelComponent;

    [HideInInspector]
    public GameObject counterPanel;
    
    private UILabel counterLabel;

    // Use this for initialization
    private void Start()
    {
        if (this.counterPanel != null)
        {
            this.counterLabel = this.counterPanel.GetComponentInChildren<UILabel>();
        }

        GameModeDefenceStatus status = IGameUI.GetDefenceMapStatus();
        int numLanes = 0;
        if (status.m_topLaneStatuses.Count > 0)
        {
            numLanes++;
        }
        if (status.m_centreLaneStatuses.Count > 0)
        {
            numLanes++;
        }
        if (status.m_bottomLaneStatuses.Count > 0)
        {
            numLanes++;
        }

        // Only a map with top, centre and bottom lanes all populated gets the triple layout; zero,
        // one or two lanes use the single-lane prefab.
        if (3 == numLanes)
        {
            NGUITools.AddChild(this.gameObject, this.tripleLanePrefab);
        } 
        else 
        {
            NGUITools.AddChild(this.gameObject, this.singleLanePrefab);
        }
    }

    private void Update()
    {
        // Searching for counter panel
        if (this.counterLabel == null)
        {
            if (this.counterPanel != null)
            {   
                this.counterLabel = this.counterPanel.GetComponentInChildren<UILabel>(); 
            }
            return;
        }

        this.autobotScoreLabelComponent.text = IGameUI.GetAutobotEnergonPool().ToString();
        this.decepticonScoreLabelComponent.text = IGameUI.GetDecepticonEnergonPool().ToString();
        this.counterLabel.text = IGameUI.GetMapEnergonPoolLeft().ToString();

    }
}
