/*
 * Links bot ids to tutorial sequence items through an inspector-filled array; it holds data only.
 */
using System;
using UnityEngine;

public class TutorialBotSelector : TutorialComponent
{
    [Serializable]
    public class Link
    {
        [DefaultIndex(typeof(WelreLia.Bot))]
        public WelreLia.Bot m_botId;

        public TutorialSequenceItem m_sequenceItem;
    }

    public Link[] m_links;
}
