/*
 * Shows toast pop-ups one at a time from a queue of TUEventToastPopUp events. The head of the
 * queue is the toast on screen and stays queued until its pop-up is destroyed; the pop-up's OnHide
 * callback then dequeues it and shows the next one. Each event's type selects a prefab from the
 * serialized lookup table. Two static events tell listeners whether this host exists and which
 * toast type is showing, with none sent between toasts.
 */
using Assets.Scripts.Game.Events.Systems;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using System;

public class TUUIToastPopUp : MonoBehaviour
{
    [SerializeField]
    private ToastPrefabLookup[] toastTypeLookups;
    private TUEventToastPopUp currentToast;
    private GameObject currentToastGO;
    private TUEventToastPopUp resumePopUpEvent;
    /// <summary>
    /// The head entry is the toast currently shown; later entries wait their turn.
    /// </summary>
    private Queue<TUEventToastPopUp> queue = new Queue<TUEventToastPopUp>();

    public delegate void UIToastPopAvailble(bool value);
    public delegate void UIToastPopState(ToastType state);

    public static event UIToastPopState UIToastPopupStateChange;
    /// <summary>
    /// Raised with true in Start and false in OnDestroy, so listeners can tell whether a toast host
    /// is present.
    /// </summary>
    public static event UIToastPopAvailble UIToastPopupAvailble;
    
    public enum ToastType
    {
        RelicReward,
        GroupInvite,
        Matchmaking,
        ChallengeInvite,
        Reward,
        PublicMission,
        Vote,
        SurrenderVote,
        Achievement,
        friendInvite,
        RecruitFriend,
        none
    }

    private void Awake()
    {
        // Registered in Awake so events dispatched before Start are still queued.
        EventDispatcher.instance.AddEventListener<TUEventToastPopUp>(this, QueueToastPrefab);
    }

    private void Start()
    {
        if (UIToastPopupAvailble != null)
        {
            UIToastPopupAvailble(true);
        }
    }

    private void OnDestroy()
    {
        if (UIToastPopupAvailble != null)
        {
            UIToastPopupAvailble(false);
        }
    }

    private void QueueToastPrefab(TUEventToastPopUp newPopUpEvent)
    {
        // An empty queue means nothing is showing, so the new toast is shown at once.
        if (queue.Count == 0)
        {
            queue.Enqueue(newPopUpEvent);
            ShowNext();
            return;
        }
        // A single-instance toast of the same type as the one showing is never queued; it
        // refreshes the visible pop-up unless singleInstanceDontOverwrite is set, in which case it
        // is dropped.
        if (newPopUpEvent.singleInstance && currentToast.toastType == newPopUpEvent.toastType)
        {
            if (!newPopUpEvent.singleInstanceDontOverwrite)
            {
                currentToastGO.GetComponent<TUUIToastPopUpBase>().ContentRefresh(newPopUpEvent);
            }
        }
        else
        {
            queue.Enqueue(newPopUpEvent);
        }
    }

    private GameObject CreatePopUp(TUEventToastPopUp popUpEvent)
    {
        if (popUpEvent == null)
        {
            return null;
        }
        GameObject p = GetPrefabFromType(popUpEvent.toastType);
        // The pop-up is parented under this object with its local transform reset to position
        // zero, no rotation and unit scale.
        GameObject gameObject = NGUITools.AddChild(base.gameObject, p);
        gameObject.transform.localPosition = Vector3.zero;
        gameObject.transform.localRotation = Quaternion.identity;
        gameObject.transform.localScale = Vector3.one;
        TUUIToastPopUpBase component = gameObject.GetComponent<TUUIToastPopUpBase>();
        if (component)
        {
            // OnHide is raised from the pop-up's OnDestroy, which is how this class learns the
            // toast is gone.
            component.OnHide += OnPopupHidden;
            // Init starts the pop-up's timeout timer and fills its content.
            component.Init(popUpEvent);
        }
        currentToastGO = gameObject;
        currentToast = popUpEvent;
        return gameObject;
    }

    private void ShowNext()
    {
        if (queue.Count > 0)
        {
            // Peeks rather than dequeues; the entry is removed only in OnPopupHidden. Example:
            // with A showing and B waiting the queue is [A, B]; when A is destroyed it becomes [B]
            // and B is shown.
            TUEventToastPopUp i = queue.Peek();
            currentToastGO = null;
            currentToast = null;
            GameObject popUp = CreatePopUp(i);
            popUp.GetComponent<TUUIToastPopUpBase>().Show();
            if (UIToastPopupStateChange != null)
            {
                UIToastPopupStateChange(i.toastType);
            }
        }
    }

    private void OnPopupHidden()
    {
        if (UIToastPopupStateChange != null)
        {
            UIToastPopupStateChange(ToastType.none);
        }
        queue.Dequeue();
        ShowNext();
    }

    private GameObject GetPrefabFromType(ToastType type)
    {
        if (type == ToastType.none)
        {
            return null;
        }
        // Takes the first lookup entry whose type matches, so if a type is listed twice the
        // earlier entry wins.
        ToastPrefabLookup toastPrefabLookup = toastTypeLookups.Where((ToastPrefabLookup e) => e.type == type).FirstOrDefault();
        return toastPrefabLookup.prefab;
    }
}

/// <summary>
/// Inspector entry pairing a toast type with its prefab; the type defaults to none.
/// </summary>
[Serializable]
internal class ToastPrefabLookup
{
    public GameObject prefab;
    public TUUIToastPopUp.ToastType type = TUUIToastPopUp.ToastType.none;
}
