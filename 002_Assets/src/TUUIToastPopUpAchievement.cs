/*
 * Fills the achievement toast by looking up the achievement record by ID and writing its title,
 * icon, localised name, description and tier into shared GUI data keys under Achievement_Panel.
 * When the record has a default insert, that value is formatted into the localised name and
 * description text.
 */
using Assets.Scripts.Game.Events.Systems;
using UnityEngine;

public class TUUIToastPopUpAchievement : TUUIToastPopUpBase
{
    public TUUIToastPopUpAchievement()
    {
    }

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        TUEventToastAchievement e =(TUEventToastAchievement) theEvent;
        AchievementData achievement = GameItemDatabase.GetItem<AchievementData>(e.achievementID);
        string name = TextManager.Text(achievement.GetLocalisedNameTextID());
        string description = TextManager.Text(achievement.GetLocalisedDescriptionTextID());
        // The localised strings act as format patterns here, with the insert filling their
        // placeholders.
        if (achievement.m_DefaultInsert != null)
        {
            name = string.Format(TextManager.Text(achievement.GetLocalisedNameTextID()), achievement.m_DefaultInsert);
            description = string.Format(TextManager.Text(achievement.GetLocalisedDescriptionTextID()), achievement.m_DefaultInsert);
        }
        GuiDataManager.instance.SetValue<string>("Achievement_Panel.Title", "Achievement");
        GuiDataManager.instance.SetValue<string>("Achievement_Panel.Icon", achievement.GetIconName());
        GuiDataManager.instance.SetValue<string>("Achievement_Panel.Name", name);
        GuiDataManager.instance.SetValue<string>("Achievement_Panel.TextInfo", description);
        // The tier is appended to a fixed word, for example tier 3 gives "Tier 3".
        GuiDataManager.instance.SetValue<string>("Achievement_Panel.Tier", "Tier " + e.tier);
        GuiDataManager.instance.SetValue<bool>("Achievement_Panel.ProgressActive", false);
    }

    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
        // Refreshing reruns the full Init, so the timeout timer is restarted along with the
        // content.
        Init(theEvent);
    }
}
