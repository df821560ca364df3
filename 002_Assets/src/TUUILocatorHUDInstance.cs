/*
 * Holds the scene references and per-frame state for one locator marker, shared by all parts of
 * this partial class. The public fields are wired in the prefab or set by the manager, and
 * Initialise fills the private sprite and panel fields from the child objects.
 */
using UnityEngine;

public partial class TUUILocatorHUDInstance : MonoBehaviour
{
    public GameObject offScreenPanelObject;

    public UISprite offScreenArrow;

    public UISprite offScreenIcon;

    public UILabel offScreenDistanceLabel;

    public UIAnchor offScreenIconAnchor;

    public GameObject onScreenObject;

    public UISprite iconSprite;

    public UISprite arrowSprite;

    public GameObject iconObject;

    public GameObject arrowObject;

    public GameObject healthbarObject;

    public GameObject shieldbarObject;

    public GameObject energonbarObject;

    public UILabel distanceComponent;

    public TUUILocatorHUDManager locatorHUDManager;

    public bool displayJustOffscreen;

    /// <summary>
    /// Color.clear means no override. Any other colour is written onto the off-screen arrow every
    /// frame and stops faction colouring of the arrow and icon.
    /// </summary>
    public Color offScreenColourOveride;

    public LocatorHUDComponent locatorHUDComponent;

    public UIAnchor offScreenHUDAnchor;

    /// <summary>
    /// Recomputed at the start of every LateUpdate before any setter reads it.
    /// </summary>
    public float currentDistance;

    private UIPanel[] panelComponents;

    private UISprite healthbarSprite;

    private UISprite shieldbarSprite;

    private UISprite energonbarSprite;

    /// <summary>
    /// Starts at NO_FACTION so SetFactionElements skips all work until a different faction appears.
    /// </summary>
    private GameplayFactionId storedFaction = GameplayFactionId.NO_FACTION;
}
