/*
 * Base for tutorial step components. Start finds the sequence item on the same object and the
 * sequence among the parents. SetComplete sets Complete and, unless the sequence is client-only,
 * tells the server through the sequence. Subclasses override the virtual hooks for start, finish,
 * reset and a player leaving.
 */
using Logging;
using UnityEngine;

public abstract class TutorialComponent : MonoBehaviour
{
    internal TutorialSequence tutorialSequence;
    internal TutorialSequenceItem tutorialSequenceItem;


    public bool Complete { get; private set; }

    internal bool ClientOnly
    {
        // Reads the sequence found in Start, so it needs Start to have run.
        get { return tutorialSequence.clientOnly; }
    }

    public virtual void Start()
    {
        tutorialSequenceItem = GetComponent<TutorialSequenceItem>();
        tutorialSequence = GameObjectExtensions.GetComponentInParents<TutorialSequence>(gameObject, true);
    }

    public virtual void PlayerStartedItem(GameObject player, params object[] data)
    {
    }

    public virtual void PlayerFinishedItem(GameObject player, params object[] data)
    {
    }

    public void SetComplete(GameObject player)
    {
        Complete = true;
        if (!ClientOnly)
        {
            SendMessageToServer("SetComplete", player);
        }
    }

    /// <summary>
    /// Clears the flag in every case but does not tell the server; for networked sequences it logs
    /// an error.
    /// </summary>
    public void SetIncomplete()
    {
        Complete = false;
        if (!ClientOnly)
        {
            Logger.Error<GameLog> (GameLog.TUTORIAL, new[]{"This method is only supported on client-only tutorials"});
        }
    }

    public void SendMessageToServer(string methodName, GameObject player)
    {
        // Sends the component's type name and the method name through the sequence for its item.
        tutorialSequence.SendMessageToServerComponent(tutorialSequenceItem, GetType().ToString(), methodName, player);
    }

    public virtual void Reset(GameObject player, params object[] data)
    {
        Complete = false;
    }

    public virtual void PlayerLeft(GameObject player, params object[] data)
    {
    }
}
