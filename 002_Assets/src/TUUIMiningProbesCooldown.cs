/*
 * Shows the mining probe key's remaining count and cooldown state. Start caches the sprite, tween
 * and label components from the assigned child objects. It also binds to the first
 * MiningProbeSpawner found in the scene, replacing any spawner set beforehand. Update then reads
 * the probe count and the spawner's creating flag every frame.
 */
using UnityEngine;

public partial class TUUIMiningProbesCooldown : MonoBehaviour
{
    public GameObject fillObject;

    public GameObject fillLineObject;

    public GameObject keyObject;

    public GameObject keyBGObject;

    public GameObject iconObject;

    public GameObject iconCountObject;

    public GameObject iconCountInfiniteObject;

    public GameObject iconPanelObject;

    public Color activeColor;

    public Color inactiveColor;

    public Color iconActiveColor;

    public float iconActiveSize = 0.6f;

    public float iconInactiveSize = 0.5f;

    public string basicProbeIcon;

    public MiningProbeSpawner spawnerComponent;

    private UISprite fillSpriteComponent;

    private TweenAlpha fillSpriteTween;

    private UISprite keyBGSpriteComponent;

    private UISprite iconSpriteComponent;

    private UILabel iconCountLabelComponent;

    private UILabel iconCountInfiniteLabelComponent;

    private float height;

    private void Start()
    {
        this.fillSpriteComponent = this.fillObject.GetComponent<UISprite>();
        this.fillSpriteTween = this.fillObject.GetComponent<TweenAlpha>();

        this.keyBGSpriteComponent = this.keyBGObject.GetComponent<UISprite>();

        this.iconSpriteComponent = this.iconObject.GetComponent<UISprite>();
        this.iconCountLabelComponent = this.iconCountObject.GetComponent<UILabel>();
        this.iconCountInfiniteLabelComponent = this.iconCountInfiniteObject.GetComponent<UILabel>();

        var spawnerComponents = (MiningProbeSpawner[])FindObjectsOfType(typeof(MiningProbeSpawner));
        // At least one MiningProbeSpawner must exist in the scene when Start runs.
        this.spawnerComponent = spawnerComponents[0];
    }
}
