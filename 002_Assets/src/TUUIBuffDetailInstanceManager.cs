/*
 * While the buff panel action is held, fades in a background and rebuilds the detailed buff list
 * every frame from buffManager.moduleInfo, grouping buffs into category blocks keyed by generic
 * icon id. On release it fades the background out and clears the blocks when the fade ends.
 * CheckKeyPress, called from Update, switches trackingUpdates, and UpdateModuleInfo rebuilds only
 * while it is true. The dictionary's values hold the blocks created in the current rebuild, and
 * ClearAllCategories resets them before each rebuild.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUUIBuffDetailInstanceManager : MonoBehaviour {
    public TUUIBuffManager buffManager;

    public GameObject assetsObject;
    public GameObject panelBuffCategories;
    public GameObject buffCategoryInstancePrefab;
    public UISprite bgObject;
    public TweenAlpha bgTween;
    public GameObject emptyLabel;
    public TUUISquadCommands squadCommandPanel;
    public bool panelActive;

    bool trackingUpdates;
    /// <summary>
    /// The keys decide which generic icons appear at all; a buff whose generic icon id is not a key
    /// is skipped.
    /// </summary>
    Dictionary<int, TUUIBuffDetailCategoryInstance> m_BuffIconGenericCategoryMapping = new Dictionary<int, TUUIBuffDetailCategoryInstance>();

    void Start()
    {
        // Eleven fixed keys start with no block; Add would throw if Start added a key a second
        // time.
        m_BuffIconGenericCategoryMapping.Add(810680343, null);
        m_BuffIconGenericCategoryMapping.Add(810680344, null);
        m_BuffIconGenericCategoryMapping.Add(810680345, null);
        m_BuffIconGenericCategoryMapping.Add(810680346, null);
        m_BuffIconGenericCategoryMapping.Add(810680347, null);
        m_BuffIconGenericCategoryMapping.Add(810680348, null);
        m_BuffIconGenericCategoryMapping.Add(810680349, null);
        m_BuffIconGenericCategoryMapping.Add(810680350, null);
        m_BuffIconGenericCategoryMapping.Add(810680351, null);
        m_BuffIconGenericCategoryMapping.Add(810680352, null);
        m_BuffIconGenericCategoryMapping.Add(810680353, null);
    }
    
    /// <summary>
    /// Also the callback run when the fade-out tween finishes. It nulls every slot so the next
    /// rebuild creates fresh blocks, then destroys the child block objects.
    /// </summary>
    void ClearAllCategories()
    {
        m_BuffIconGenericCategoryMapping[810680344] = null;
        m_BuffIconGenericCategoryMapping[810680343] = null;
        m_BuffIconGenericCategoryMapping[810680346] = null;
        m_BuffIconGenericCategoryMapping[810680345] = null;
        m_BuffIconGenericCategoryMapping[810680348] = null;
        m_BuffIconGenericCategoryMapping[810680347] = null;
        m_BuffIconGenericCategoryMapping[810680350] = null;
        m_BuffIconGenericCategoryMapping[810680349] = null;
        m_BuffIconGenericCategoryMapping[810680352] = null;
        m_BuffIconGenericCategoryMapping[810680351] = null;
        m_BuffIconGenericCategoryMapping[810680353] = null;

        TUUIBuffDetailCategoryInstance[] buffCategories = GetComponentsInChildren<TUUIBuffDetailCategoryInstance>();

        foreach (TUUIBuffDetailCategoryInstance cat in buffCategories)
        {
            Destroy(cat.gameObject);
        }
    }

    /// <summary>
    /// The new block is registered under the buff's generic icon id so later buffs with the same id
    /// join it. The stack count shown is the first buff's.
    /// </summary>
    TUUIBuffDetailCategoryInstance AddCategory(BuffInfo buff, Color iconColour)
    {
        GameObject buffCategory = NGUITools.AddChild(panelBuffCategories, buffCategoryInstancePrefab);
        TUUIBuffDetailCategoryInstance cat = buffCategory.GetComponent<TUUIBuffDetailCategoryInstance>();

        string categoryTitle = TextManager.Text(buff.m_Category);
        int stackSize = buff.m_StackSize;
        string icon = TUUIBuffManager.m_BuffIconGenericNamesMapping[buff.m_GenericIconGuid];

        cat.SetTitle(categoryTitle);
        cat.SetStackSize(stackSize);
        cat.SetIcon(icon, iconColour);

        m_BuffIconGenericCategoryMapping[buff.m_GenericIconGuid] = cat;
        return cat;
    }

    public void UpdateModuleInfo()
    {
        int buffCount = 0;

        if (!trackingUpdates)
            return;

        // Everything is torn down and rebuilt on each call, which happens every frame while the
        // panel key is held.
        ClearAllCategories();

        List<TUUIBuffDetailCategoryInstance> buffCategories = new List<TUUIBuffDetailCategoryInstance>();
        ModuleInfo moduleInfo = buffManager.moduleInfo;

        if (moduleInfo == null)
            return;

        foreach (BuffInfo buffInfo in moduleInfo.m_Buffs)
        {
            if (!m_BuffIconGenericCategoryMapping.ContainsKey(buffInfo.m_GenericIconGuid))
                continue;

            // A buff without a category is logged, naming its module or reporting the module id,
            // and is left out of the view.
            if (buffInfo.m_Category == TextID.None)
            {
                ModuleData buffModule = ModuleManager.GetModule(buffInfo.m_ModuleGuid);
                string msgModuleName = "No module found from moduleGUID " + buffInfo.m_ModuleGuid;

                if (buffModule)
                {
                    msgModuleName = buffModule.name;
                }

                string msg = "Detailed Buff view: Cannot add this buff (" + msgModuleName + ") as it has no category set";
                Logging.Logger.Error(UILog.HUD, msg);
                continue;
            }

            TUUIBuffDetailCategoryInstance cat = m_BuffIconGenericCategoryMapping[buffInfo.m_GenericIconGuid];
            Color iconColour = TUUIBuffManager.m_BuffIconGenericColorMapping[buffInfo.m_GenericIconGuid];
            // The first buff of a generic icon creates its block; buffCategories keeps creation
            // order for the layout pass.
            if (!cat)
            {
                cat = AddCategory(buffInfo, iconColour);
                buffCategories.Add(cat);
            }

            cat.AddBuff(buffInfo, iconColour);
            ++buffCount;
        }  

        // With nothing shown, only the empty label is enabled and the layout pass is skipped.
        if (buffCount == 0)
        {
            emptyLabel.SetActive(true);
            return;
        }

        emptyLabel.SetActive(false);
        // The first block sits at y 200. Each later block's start is -5 plus the previous block's
        // nextYPos, its y and its instances panel's y, then shifted down 10. For example, a block
        // at 200 with a panel at 0 and nextYPos -100 puts the next block at 85.
        float nextYPos = 210f;

        foreach (TUUIBuffDetailCategoryInstance cat in buffCategories)
        {
            cat.transform.localPosition = new Vector2(-150f, nextYPos - 10f);

            float buffDetailCatHeight = cat.nextYPos;
            float buffDetailCatYPos = cat.transform.localPosition.y;
            float buffDetailCatBuffInstancesYPos = cat.gameObjectBuffDetailInstancesPanel.transform.localPosition.y;

            nextYPos = -5f + buffDetailCatHeight + buffDetailCatYPos + buffDetailCatBuffInstancesYPos;
        }
    }

    /// <summary>
    /// On release, the empty label is hidden and, if the background tween is idle and fully shown,
    /// it plays backwards with ClearAllCategories as its finish callback. When held, an idle tween
    /// at 0 plays forward with the callback cleared, so finishing the fade-in does not clear the
    /// list.
    /// </summary>
    void CheckKeyPress()
    {
        if(InputManager.IsActionHeld(InputToAction.ActionIndex.BuffPanel, InputToAction.InputContext.InGame))
        {
            panelActive = true;
        }
        else
        {
            panelActive = false;
            emptyLabel.SetActive(false);

            if(!bgTween.enabled && bgTween.value == 1.0f)
            {
                bgTween.delay = 0.0f;
                bgTween.callWhenFinished = "ClearAllCategories";
                bgTween.eventReceiver = gameObject;
                bgTween.Play(false);
            }

            if(trackingUpdates)
                trackingUpdates = false;

            return;
        }

        if(!bgTween.enabled && bgTween.value == 0.0f)
        {
            bgTween.delay = 0.0f;
            bgTween.callWhenFinished = null;
            bgTween.eventReceiver = null;
            bgTween.Play(true);
        }

        if(!trackingUpdates)
            trackingUpdates = true;

        UpdateModuleInfo();
        return;
    }

    void Update()
    {
        CheckKeyPress();
    }
}
