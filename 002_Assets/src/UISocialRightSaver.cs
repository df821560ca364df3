/*
 * Remembers which tab of the social side panel was last opened, restores it on start and keeps the
 * open tab's tooltip hidden. The saved tab is held in the shared SocialRightSaveState registry
 * entry. SaveOpenToggles writes it from button clicks, and Start and Update read it.
 */
using UnityEngine;

[RequireComponent(typeof(TUUIPopupWindowsController))]
public class UISocialRightSaver : MonoBehaviour
{
    public TUUIPopupWindowsController controller;

    public TUUITooltipSource QueueTooltipSource;

    public TUUITooltipSource GroupTooltipSource;

    public TUUITooltipSource FriendTooltipSource;

    private SocialRightSaveState.OpenTab m_LastState;

    /// <summary>
    /// Grouping maps to panel 1 and Friends to panel 2; for any other saved tab, the controller's
    /// start button and m_LastState keep their current values.
    /// </summary>
    private void Start()
    {
        if (controller == null)
        {
            controller = GetComponent<TUUIPopupWindowsController>();
        }
        switch (RegistrySingleton<SocialRightSaveState>.instance.openTab)
        {
            case SocialRightSaveState.OpenTab.Grouping:
                controller.showOnStartButton = controller.buttonsToPanels[1].popupToggleButton;
                m_LastState = SocialRightSaveState.OpenTab.Grouping;
                break;
            case SocialRightSaveState.OpenTab.Friends:
                controller.showOnStartButton = controller.buttonsToPanels[2].popupToggleButton;
                m_LastState = SocialRightSaveState.OpenTab.Friends;
                break;
        }
    }

    private void Update()
    {
        // Runs only when the saved tab differs from the last one handled. The open tab's tooltip
        // is hidden and disabled and the other two are enabled, or all three are enabled for None.
        if (m_LastState != RegistrySingleton<SocialRightSaveState>.instance.openTab)
        {
            switch (RegistrySingleton<SocialRightSaveState>.instance.openTab)
            {
                case SocialRightSaveState.OpenTab.Queue:
                    QueueTooltipSource.ShowTooltip(false);
                    QueueTooltipSource.enabled = false;
                    GroupTooltipSource.enabled = true;
                    FriendTooltipSource.enabled = true;
                    break;
                case SocialRightSaveState.OpenTab.Grouping:
                    QueueTooltipSource.enabled = true;
                    GroupTooltipSource.ShowTooltip(false);
                    GroupTooltipSource.enabled = false;
                    FriendTooltipSource.enabled = true;
                    break;
                case SocialRightSaveState.OpenTab.Friends:
                    QueueTooltipSource.enabled = true;
                    GroupTooltipSource.enabled = true;
                    FriendTooltipSource.ShowTooltip(false);
                    FriendTooltipSource.enabled = false;
                    break;
                case SocialRightSaveState.OpenTab.None:
                    QueueTooltipSource.enabled = true;
                    GroupTooltipSource.enabled = true;
                    FriendTooltipSource.enabled = true;
                    break;
            }
            m_LastState = RegistrySingleton<SocialRightSaveState>.instance.openTab;
        }
    }

    /// <summary>
    /// Saves the clicked button's panel index as the open tab, which relies on OpenTab values
    /// matching the panel order. Before the tutorial is complete, or when the button is inactive or
    /// not found, None is saved.
    /// </summary>
    public void SaveOpenToggles(GameObject BtnClicked)
    {
        if (TutorialSequence.GetLocalUserTutorialState() == TutorialSequence.TutorialState.Complete)
        {
            for (int i = 0; i < controller.buttonsToPanels.Length; i++)
            {
                if (controller.buttonsToPanels[i].popupToggleButton == BtnClicked && controller.buttonsToPanels[i].buttonActive)
                {
                    RegistrySingleton<SocialRightSaveState>.instance.openTab = (SocialRightSaveState.OpenTab)i;
                    return;
                }
            }
        }
        RegistrySingleton<SocialRightSaveState>.instance.openTab = SocialRightSaveState.OpenTab.None;
    }
}
