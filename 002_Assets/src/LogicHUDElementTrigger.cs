/*
 * Keeps a HUD element tied to objective state. Each frame Update asks IGameUI to add this trigger
 * while hudElement is null, and it refreshes the element when the AutoUpdate bit is set. The
 * OnObjective RPC writes an objective value and then refreshes the element if one exists.
 */
using System.Collections.Generic;
using UnityEngine;

public class LogicHUDElementTrigger : uLink.MonoBehaviour
{
    public enum Type
    {
        Icon,
        Label,
        ProgressBar,
        Connector,
        State
    }

    public enum State
    {
        Neutral,
        Autobot,
        Decepticon,
        AutobotShield,
        DecepticonShield
    }

    /// <summary>
    /// The values are separate bits so they can be combined; Update tests AutoUpdate with a bitwise
    /// AND.
    /// </summary>
    [EnumDisplay(EnumDisplayMode.ShowHexAndToggle)]
    public enum Flags
    {
        AutoUpdate = 1,
        FlipForDecepticons = 2,
        InvertValue = 4,
    }

    [System.Serializable]
    public class ObjectiveValue
    {
        public LogicGate.Input input;
        public State state;
    }

    public Flags flags;
    public Type type;
    public Color debugColour = Color.cyan;
    public float debugSize = 0.02f;

    // TL2X-PROPS[WelreLia,WelreLia.ObjectiveBase]
    [talneria.ObjectiveId]
    public int valueObjective;

    public List<ObjectiveValue> stateConditions;
    public string iconName;
    public string hardcodedText;
    public TextID textID;
    public int maxValue;
    public GameObject blueprint;
    public GameObject shield;
    public TUUIScorebarDefenceV2HUDElement hudElement;

    private void OnDrawGizmos()
    {
        Gizmos.color = debugColour;
        Gizmos.DrawCube(transform.position, Vector3.one * debugSize);
    }

    private void Update()
    {
        // This call repeats on every frame for as long as hudElement stays null.
        if (hudElement == null) IGameUI.HUDElementAdd(this);
        // With AutoUpdate set, the refresh runs on every frame, even on frames where hudElement is
        // still null.
        if ((flags & Flags.AutoUpdate) != 0) IGameUI.HUDElementUpdate(hudElement);
    }

    [RPC]
    private void OnObjective(int a, int b)
    {
        Objectives.SetObjective(a, b);

        // A Unity object tests false when it is null or destroyed, so the refresh is skipped until
        // an element exists.
        if(hudElement){
            IGameUI.HUDElementUpdate(hudElement);
        }

    }
}
