/*
 * Tooltip that lists game modes in a grid. For each new initiator it sizes its background to 141
 * plus 40 per grid item, so 3 items give 261, and sits that height plus 20 above the initiator. It
 * then names new grid items after this object and asks the grid to reposition. Closing hides its
 * assets and closes UITooltipScene.
 */
using UnityEngine;

public class TUUITooltipWidget_GroundbridgeModeSelect : TUUITooltipWidget
{
	public TUUIGrid grid;

    public UISprite bgSprite;

	public GameObject assetsObject;

	private GameObject lastInitiator;

    private void Awake()
    {

    }

    private void Start () 
	{
        grid.newItemName = name;
	}

	protected override void UpdatePosition()
	{
		if (m_Initiator != null && m_Initiator != lastInitiator)
		{
			int height = 141 + (grid.itemsCount * 40);

			bgSprite.SetDimensions(394, height);

			Vector3 newPos = m_Initiator.transform.localPosition;
			newPos.y += (float)height + 20;

			transform.localPosition = newPos;
			lastInitiator = m_Initiator;
            grid.newItemName = gameObject.name;
            grid.repositionNow = true;
            assetsObject.SetActive(true);
		}
	}

	private void OnCloseClicked()
	{
        assetsObject.SetActive(false);

        TUUIRoot.TUUIEvent_CloseScene event_closeScene = new TUUIRoot.TUUIEvent_CloseScene("UITooltipScene", true);
        EventDispatcher.instance.DispatchEvent(event_closeScene, true);
	}
}
