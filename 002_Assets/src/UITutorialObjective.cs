/*
 * Slides a tutorial objective panel in and out with a position tween and writes its text to the UI
 * data store. A static Instance is set in Start and cleared on destroy. ClearObjective tweens the
 * panel out and deactivates it once the tween's duration has passed. HideObjective and
 * RestoreObjective only tween and keep the objective.
 */
using UnityEngine;
using System.Collections;

public class UITutorialObjective : MonoBehaviour
{
	public GameObject m_object;
	public TweenPosition m_positionTweener;
    private bool m_visible = false;
    private bool m_hasObjective = false;

    public static UITutorialObjective Instance { get; private set; }

	void Start() 
	{
        Instance = this;
		m_object.GetComponent<TUUIDataStoreValue<string>>().enabled = true;
	}

    void OnDestroy()
    {
        Instance = null;
    }

	public void SetObjective(string desc)
	{
        // Cancels a pending deactivation from ClearObjective, which would otherwise switch the
        // panel off after this new objective appears.
        StopAllCoroutines();

        if (!m_visible)
        {
            m_object.SetActive(true);
            m_positionTweener.PlayForward();
            m_visible = true;
        }

        m_hasObjective = true;
        TUUIDataStore.instance.SetValue<string>("UIHud.Tutorial.MissionInfo.Description", desc);
	}

	public void ClearObjective()
	{
        StopAllCoroutines();

        if (m_visible)
        {
            m_positionTweener.PlayReverse();
            m_visible = false;
        }

        m_hasObjective = false;
        StartCoroutine(Coroutine_OnHide(m_positionTweener.duration));
	}

    private IEnumerator Coroutine_OnHide(float time)
    {
        yield return new WaitForSeconds(time);

        m_object.SetActive(false);
    }

    /// <summary>
    /// Does nothing without an objective; leaves m_object active so RestoreObjective can slide it
    /// back.
    /// </summary>
    public void HideObjective()
    {
        if (m_hasObjective)
        {
            m_positionTweener.PlayReverse();
            m_visible = false;
        }
    }

    public void RestoreObjective()
    {
        if (m_hasObjective)
        {
            m_positionTweener.PlayForward();
            m_visible = true;
        }
    }
}
