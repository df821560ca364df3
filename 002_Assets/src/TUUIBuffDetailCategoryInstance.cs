/*
 * Fills one category block of the detailed buff view with a title, a stack count and an icon. It
 * stacks one detail entry per added buff under its instances panel, and nextYPos carries the next
 * entry's y position from one AddBuff call to the next.
 */
using UnityEngine;

public class TUUIBuffDetailCategoryInstance : MonoBehaviour {
    public UILabel labelTitle;
    public UILabel labelStackSize;

    public UISprite spriteIcon;

    public GameObject gameObjectBuffDetailInstancesPanel;
    public GameObject prefabBuffInstance;

    /// <summary>
    /// The manager also reads this after the buffs are added, as the block's vertical extent for
    /// laying out the following block.
    /// </summary>
    public float nextYPos;

    public void SetTitle(string aTitle)
    {
        labelTitle.text = aTitle;
    }

    public void SetStackSize(int aSize)
    {
        labelStackSize.text = aSize.ToString();
    }

    public void SetIcon(string aIcon, Color aIconColor)
    {
        spriteIcon.spriteName = aIcon;
        spriteIcon.color = aIconColor;
        spriteIcon.MakePixelPerfect();
    }

    /// <summary>
    /// A buff whose icon id has no entry in the icon name mapping is skipped, and no child is
    /// created for it.
    /// </summary>
    public void AddBuff(BuffInfo buffModule, Color iconColour)
    {
        int icon = buffModule.m_IconGuid;
        if (!TUUIBuffManager.m_BuffIconNamesMapping.ContainsKey(icon))
            return;

        GameObject buffDetailedInstance = NGUITools.AddChild(gameObjectBuffDetailInstancesPanel, prefabBuffInstance);

        buffDetailedInstance.transform.localPosition = new Vector2(0.0f, nextYPos);

        TUUIBuffDetailInstance detailInstance = buffDetailedInstance.GetComponent<TUUIBuffDetailInstance>();

        string name = TextManager.Text(buffModule.m_Name);
        string desc = TextManager.Text(buffModule.m_Description);
        string cat = TextManager.Text(buffModule.m_ShortCategory);
        string iconName = TUUIBuffManager.m_BuffIconNamesMapping[icon];

        detailInstance.SetTitle(name, cat);
        detailInstance.SetDescription(desc);
        detailInstance.SetIcon(iconName, iconColour);
        
        float buffDetailInstanceHeight = -detailInstance.GetHeight();
        
        // The next y is the entry's y minus its height minus a 15-unit gap, plus this block's own
        // local y. For example, an entry at 0 with height 40 in a block at 0 gives -55.
        nextYPos = buffDetailInstanceHeight + detailInstance.transform.localPosition.y + transform.localPosition.y + -15f;
        return;
    }
}
