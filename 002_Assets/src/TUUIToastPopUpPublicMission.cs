/*
 * Shows a public mission result table: a title plus one cloned row of name, score and time labels
 * per entry, coloured by faction. The name1, score1 and time1 labels act as row templates and are
 * hidden, while each rebuild destroys the previous clones first. The player's own row gets player
 * colours and its tweens enabled. The background sprite grows from the height recorded in Awake
 * when there are more rows than minResultLines, and Init also dispatches a mission ended event.
 */
using Assets.Scripts.Game.Events.Systems;
using System;
using UnityEngine;

public class TUUIToastPopUpPublicMission : TUUIToastPopUpBase 
{
    public TUUISelector iconSelector;
	public TUUISelector pageSelector;
    public UILabel title;
    public UILabel result;
	public UILabel endedMessage;
	public UILabel name1;
	public UILabel time1;

	public UILabel score1;
    public UILabel rewardMessage;
	public UISprite spriteBG;
    public UISprite missionIcon;
    public UISprite rewardIcon;

    private UILabel[] names;
    private UILabel[] scores;
    private UILabel[] times;
    /// <summary>
    /// Background height at Awake, the base that later growth is added to.
    /// </summary>
    private int originalSpriteBGSize;
    /// <summary>
    /// Names are cloned at maxNameWidth; these two limits feed the width calculation below.
    /// </summary>
    public float minNameWidth = 220f;
    public float maxNameWidth = 400f;
    /// <summary>
    /// Vertical spacing between rows and the growth per extra row of the background.
    /// </summary>
    public float distanceBetweenResultLines = 20f;
    /// <summary>
    /// Rows up to this count fit the background at its original height.
    /// </summary>
    public float minResultLines = 5f;
    /// <summary>
    /// Cap on how many rows are cloned, whatever the entry count.
    /// </summary>
    public float maxResultLines = 16f;
    public Color playerResultColorDecepticon = Color.red;
    public Color playerResultColorAutobot = Color.red;
    public Color resultColorDecepticon = Color.red;
    public Color resultColorAutobot = Color.red;

    public void Awake()
    {
        this.originalSpriteBGSize = this.spriteBG.height;
    }

    public override void OnInit(TUEventToastPopUp theEvent)
    {
        TUEventMissionToastPopup e = (TUEventMissionToastPopup)theEvent;
        this.UpdateMissionResults(e);
        TUEventMissionEnded event2 = new TUEventMissionEnded();
        // The mission ended event is dispatched only on first Init; ContentRefresh rebuilds the
        // table without it.
        EventDispatcher.instance.DispatchEvent(event2, true);
    }

    private void UpdateMissionResults(TUEventMissionToastPopup e)
    {
        this.UpdateMissionResults(e.title, e.iconIdx, e.playerIdx, e.names, e.scores, e.times, e.factions);
    }
    private void UpdateMissionResults(string inTitle, int inIconIdx, int inPlayerIdx, string[] inNames, string[] inScores, string[] inTimes, Faction[] inFactions)
    {
        this.iconSelector.enabled = false;
		// Switches the page selector to page 2 for the results view.
		this.pageSelector.SetSelection(2);
        this.title.text = inTitle;
        this.result.enabled = false;
        // The template labels stay hidden; only their clones are shown.
        this.name1.enabled = false;
        this.time1.enabled = false;
        this.score1.enabled = false;
        // Clones from an earlier build are destroyed here so a refresh does not stack rows.
        if (this.names != null)
        {
            foreach (UILabel label in this.names)
            {
                if (label != null)
                {
                    UnityEngine.Object.Destroy(label.gameObject);
                }
            }
        }
        this.names = null;
        if (this.scores != null)
        {
            foreach (UILabel label2 in this.scores)
            {
                if (label2 != null)
                {
                    UnityEngine.Object.Destroy(label2.gameObject);
                }
            }
        }
        this.scores = null;
        if (this.times != null)
        {
            foreach (UILabel label3 in this.times)
            {
                if (label3 != null)
                {
                    UnityEngine.Object.Destroy(label3.gameObject);
                }
            }
        }
        this.times = null;
        this.name1.width = 0;
        // With no names, the table stays empty and the background keeps its current height.
        if (inNames.Length > 0)
        {
            this.names = new UILabel[inNames.Length];
            this.scores = new UILabel[inScores.Length];
            this.times = new UILabel[inTimes.Length];
            float width = this.minNameWidth;
            // Rows are built for the first min(names, maxResultLines) entries; scores, times and
            // factions are read at the same index, so they need at least that many entries.
            for (int i = 0; (i < inNames.Length) && (i < this.maxResultLines); i++)
            {
                GameObject go = (GameObject)UnityEngine.Object.Instantiate(this.name1.gameObject);
                GameObject obj4 = (GameObject)UnityEngine.Object.Instantiate(this.score1.gameObject);
                GameObject obj5 = (GameObject)UnityEngine.Object.Instantiate(this.time1.gameObject);
                // Each clone joins its template's parent with unit scale so it lines up with the
                // template column.
                go.transform.parent = this.name1.transform.parent;
                obj4.transform.parent = this.score1.transform.parent;
                obj5.transform.parent = this.time1.transform.parent;
				go.transform.localScale = Vector3.one;
				obj4.transform.localScale = Vector3.one;
				obj5.transform.localScale = Vector3.one;
                // Each row sits i times the spacing below its template; with spacing 20, row 3 is
                // 60 units lower.
                go.transform.localPosition = this.name1.transform.localPosition - new Vector3(0f, ((float)i) * this.distanceBetweenResultLines, 0f);
                obj4.transform.localPosition = this.score1.transform.localPosition - new Vector3(0f, ((float)i) * this.distanceBetweenResultLines, 0f);
                obj5.transform.localPosition = this.time1.transform.localPosition - new Vector3(0f, ((float)i) * this.distanceBetweenResultLines, 0f);
                this.names[i] = go.GetComponent<UILabel>();
                this.scores[i] = obj4.GetComponent<UILabel>();
                this.times[i] = obj5.GetComponent<UILabel>();
                this.names[i].text = inNames[i];
                this.scores[i].text = inScores[i];
                this.times[i].text = inTimes[i];
				this.names[i].width = (int)maxNameWidth;
                // Rows get the faction result colour; Autobot uses the Autobot colour and any
                // other faction the Decepticon colour.
                Color color = (inFactions[i] == Faction.AUTOBOT) ? this.resultColorAutobot : this.resultColorDecepticon;
                // The player's row is the one at inPlayerIdx; an index outside the rows drawn
                // marks no row.
                if (i == inPlayerIdx)
                {
                    Color color2 = (inFactions[i] == Faction.AUTOBOT) ? this.playerResultColorAutobot : this.playerResultColorDecepticon;
                    UITweener[] components = this.scores[i].GetComponents<UITweener>();
                    foreach (UITweener tweener in components)
                    {
                        // On the player's score, a colour tween runs from the faction colour to
                        // the player colour.
                        if (tweener is TweenColor)
                        {
                            (tweener as TweenColor).from = color;
                            (tweener as TweenColor).to = color2;
                        }
                        tweener.enabled = true;
                    }
                    color = color2;
                    components = this.names[i].GetComponents<UITweener>();
                    foreach (UITweener tweener2 in components)
                    {
                        tweener2.enabled = true;
                    }
                    components = this.times[i].GetComponents<UITweener>();
                    foreach (UITweener tweener3 in components)
                    {
                        tweener3.enabled = true;
                    }
                }
                this.names[i].color = color;
                this.scores[i].color = color;
                this.times[i].color = color;
                this.names[i].enabled = true;
                this.scores[i].enabled = true;
                this.times[i].enabled = true;
            }
            // Extra height is (min(maxResultLines, count) minus minResultLines) times the spacing,
            // never negative. With the defaults, 8 names add 60, 3 names add 0, and 20 names are
            // capped at 16 rows, adding 220.
            float y = Mathf.Max(0f, (Mathf.Min(this.maxResultLines, (float)inNames.Length) - this.minResultLines) * this.distanceBetweenResultLines);
            float x = Mathf.Max(0f, Mathf.Min(width, this.maxNameWidth) - this.minNameWidth);
            Vector3 vector4 = new Vector3(x, y, 0f);
            this.spriteBG.height = (int)(this.originalSpriteBGSize + vector4.y);
        }
    }

    public override void ContentRefresh(TUEventToastPopUp theEvent)
    {
        // A refresh replaces the whole table with the new event's results.
        TUEventMissionToastPopup e = (TUEventMissionToastPopup)theEvent;
        this.UpdateMissionResults(e);
    }
}
