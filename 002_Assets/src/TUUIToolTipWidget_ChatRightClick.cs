/*
 * Right-click menu for a player name in chat, placed at the mouse when it starts. Its handlers
 * send friend, ignore, group-invite, private-message or report actions for the name in Playername,
 * then destroy the menu. Any mouse press that misses the menu's own colliders also destroys it.
 */
using System;
using UnityEngine;

public class TUUIToolTipWidget_ChatRightClick : TUUITooltipWidget
{
	public UILabel Playername;

	public UIButton ReportPlayerButton;

	private TUUIChat m_UIChat;

	private GroupingUserClient m_GroupingUser;

	private BoxCollider[] m_Colliders;

	private void Start()
	{
		this.UpdatePosition();
		UIWidget[] componentsInChildren = base.gameObject.GetComponentsInChildren<UIWidget>();
		// Colliders are gathered once here. Colliders added to the menu later don't count as
		// inside clicks.
		this.m_Colliders = base.gameObject.GetComponentsInChildren<BoxCollider>();
		UIWidget[] array = componentsInChildren;
		for (int i = 0; i < array.Length; i++)
		{
			array[i].UpdateAnchors();
		}
		// The report button starts disabled if the report scene is already open; ReportPlayerClick
		// checks again on click.
		if (TUUIRoot.instance.IsSceneOpened("UIReportPlayer", true))
		{
			this.ReportPlayerButton.isEnabled = false;
		}
	}

	protected override void UpdatePosition()
	{
		// Converts the mouse's screen point to world space with the UI camera, then into the
		// parent's local space. It adds the pixel offsets and sets z to 0.
		UICamera uICamera = UICamera.FindCameraForLayer(base.gameObject.layer);
		if (uICamera != null && uICamera.cachedCamera != null)
		{
			Vector3 vector = uICamera.cachedCamera.ScreenToWorldPoint(Input.mousePosition);
			Vector3 localPosition = base.transform.parent.InverseTransformPoint(vector);
			localPosition.x += (float)this.m_xOffset;
			localPosition.y += (float)this.m_yOffset;
			localPosition.z = 0f;
			base.transform.localPosition = localPosition;
		}
	}

	private void AddFriendClick()
	{
		AddFriendRequestEvent addFriendRequestEvent = new AddFriendRequestEvent();
		addFriendRequestEvent.playerName = this.Playername.text;
		EventDispatcher.instance.DispatchEvent(addFriendRequestEvent, true);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void IgnorePlayerClick()
	{
		IgnorePlayerRequestEvent ignorePlayerRequestEvent = new IgnorePlayerRequestEvent();
		ignorePlayerRequestEvent.playerName = this.Playername.text;
		EventDispatcher.instance.DispatchEvent(ignorePlayerRequestEvent, true);
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void GroupInviteClick()
	{
		this.m_GroupingUser = IGameUI.GetGroupingUser();
		// If no grouping user is found, the menu stays open; MessageClick does the same when no
		// chat is found.
		if (this.m_GroupingUser)
		{
			this.m_GroupingUser.InviteToGroup(this.Playername.text);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void MessageClick()
	{
		this.m_UIChat = ClientApplication.instance.GetComponentInChildren<TUUIChat>();
		if (this.m_UIChat)
		{
			this.m_UIChat.SelectAndPopulatePrivate(this.Playername.text);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void CancelClick()
	{
		UnityEngine.Object.Destroy(base.gameObject);
	}

	private void ReportPlayerClick()
	{
		// Reporting yourself posts a local system message and closes the menu without opening the
		// report scene.
		if (this.Playername.text == IGameUI.GetDisplayName())
		{
			IGameUI.GetChat().LocalSystemMessage(TextManager.Text(TextID.ChatBoxCannotReportSelf), null, SystemMessageType.All);
			UnityEngine.Object.Destroy(base.gameObject);
			return;
		}
		// The report scene opens on Popup2, and the name is stored at "ReportPlayer.Playername".
		// If the scene is already open, the menu stays.
		if (!TUUIRoot.instance.IsSceneOpened("UIReportPlayer", true))
		{
			EventDispatcher.instance.DispatchEvent(new TUUIRoot.TUUIEvent_OpenScene("UIReportPlayer", TUUILayer.Popup2, false), true);
			TUUIDataStore.instance.SetValue("ReportPlayer.Playername", this.Playername.text);
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}

	private void Update()
	{
		if (Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
		{
			RaycastHit hit = default(RaycastHit);
			// A press where the UI raycast hits nothing counts as outside.
			if (!UICamera.Raycast(Input.mousePosition, out hit))
			{
				UnityEngine.Object.Destroy(base.gameObject);
				return;
			}

			// The press stays inside only if the hit collider is one of the menu's own.
			bool outsideHit = true;
			foreach (BoxCollider collider in m_Colliders)
			{
				if (hit.collider == collider)
				{
					outsideHit = false;
				}
			}

			if (outsideHit)
			{
				UnityEngine.Object.Destroy(base.gameObject);
			}
		}
	}
}
