using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Logging;

/// <summary>
/// Tab bar with one TabButton entry per tab. Clicking a tab's button shows that tab's elements,
/// hides every other tab's elements and restarts tweens on that tab's animated elements.
/// </summary>
public class TUUITabBarController : TUUIBaseScene
{
    [System.Serializable]
    public class TabButton
    {
        ///Button to be enabled/disabled
        public GameObject   button;

        ///Elements with the same sort value will be swapped in/out
        public GameObject[] elements;

        ///Similar to elements but these will have animations play on them
        public GameObject[] animatedElements;

        ///Which tween group to be played when animated. (0 or fewer indicates play all)
        public int tweenGroup = 0;
    }

    ///Set of buttons followed by a set of elements for each of them
    public TabButton[] tabButtons;

    //button which should be clicked first
    public GameObject initialTabButton;

    //Button which send said click
    private TabButton m_selectedTabButton;

    private void Awake()
    {
        m_cleanCategory = false;
    }

    /// <summary>
    /// iIndex must be a valid index into tabButtons; any other value throws
    /// IndexOutOfRangeException.
    /// </summary>
    public void ForceClickTab(int iIndex)
    {
        OnTabClicked(tabButtons[iIndex].button);
    }

    protected override void InternalStart()
    {
        StartCoroutine( InitialiseTabs() );
    }

    /// <summary>
    /// Runs from both InternalStart and OnEnable, so it can run twice on first activation. Each run
    /// re-applies the same tab.
    /// </summary>
    IEnumerator InitialiseTabs()
    {
        // Wait a frame before sending the initial click
        // Otherwise Awake and OnEnable() will not have finished before processing the message
        yield return null;

        yield return null;

        // The last selected tab is preferred, so re-enabling the bar restores it instead of
        // returning to initialTabButton.
        GameObject selectedButton = (m_selectedTabButton != null ? m_selectedTabButton.button : initialTabButton);

        if (selectedButton != null)
        {
            // Cleared so OnTabClicked does not ignore the click as a repeat of the current tab.
            m_selectedTabButton = null;
            // SendMessageUpwards reaches this object and its parents, so this controller's own
            // OnTabClicked handles it too.
            SendMessageUpwards("OnTabClicked", selectedButton, SendMessageOptions.DontRequireReceiver);
        }
    }

    void OnEnable()
    {
        StartCoroutine( InitialiseTabs() );
    }

    public void OnTabClicked( GameObject go )
    {
        // Holds the final active state per element. Selected-tab entries are written after the
        // others, so an element shared between tabs ends up active.
        Dictionary<GameObject, bool> dict = new Dictionary<GameObject, bool>();

        // Clicking the tab that is already selected does nothing.
        if ( m_selectedTabButton == null || m_selectedTabButton.button != go )
        {
            foreach ( TabButton tabButton in tabButtons )
            {
                // If go matches no button, the previous selection is kept and is re-applied below.
                if ( tabButton.button == go )
                {
                    m_selectedTabButton = tabButton;
                }
                else if ( tabButton != null && tabButton.button != null )
                {
                    // Match the dataStore path naming convention. See Selected.cs
                    SetProperty<bool>(tabButton.button.name + ".Selected", false);

                    foreach( GameObject element in tabButton.elements )
                    {
                        if ( element )
                        {
                            dict[element] = false;
                        }
                    }
                }
            }

            if ( m_selectedTabButton != null )
            {
                // Match the dataStore path naming convention. See Selected.cs
                string path = m_selectedTabButton.button.name + ".Selected";
                //must reset twice to get around dataStores only calling events when values change
                SetProperty<bool>(path, false);
                SetProperty<bool>(path, true);

                foreach( GameObject element in m_selectedTabButton.elements )
                {
                    if ( element )
                    {
                        dict[element] = true;
                    }
                }

                foreach( GameObject element in m_selectedTabButton.animatedElements )
                {
                    if ( element )
                    {
                        UITweener[] uiTweeners = element.GetComponentsInChildren<UITweener>();

                        foreach (UITweener tweener in uiTweeners)
                        {
                            // Only tweeners whose group equals tweenGroup are restarted. Every
                            // other tweener under the element is disabled.
                            if (tweener.tweenGroup == m_selectedTabButton.tweenGroup)
                            {
                                if( !element.activeSelf ) { element.SetActive(true); }

                                tweener.enabled = true;
                                // The tween is reset first, so it replays from its start each time
                                // the tab is selected.
                                tweener.ResetToBeginning();
                                tweener.Play(true);
                            }
                            else
                            {
                                tweener.enabled = false;
                            }
                        }
                    }
                }
            }

            // Applied last, so each element is toggled once no matter how many tabs list it.
            foreach( KeyValuePair<GameObject, bool> pair in dict )
            {
                if( pair.Key != null )
                {
                    pair.Key.SetActive( pair.Value );
                }
            }
        }
    }
}
