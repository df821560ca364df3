/*
 * Keeps a client-side copy of the character's ignore list and sends add and remove requests to the
 * server by RPC. Start takes the initial array from the character data and installs a change
 * handler that swaps in each new array the server publishes, then raises OnIgnoreListChanged.
 * AddIgnore runs local checks first and allows one request in flight: its callback waits in
 * lastAddIgnoreCallback until the server answers through AddIgnoreResp. Removal only flags the
 * entry and asks the server, so the array itself changes only when the next server update arrives.
 * OnEnable and OnDisable add and remove three debug commands over the same methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using PropertySystem;

using uLink;

using UnityEngine;

public class ClientIgnoreListComponent : uLink.MonoBehaviour
{
    public DisplayNameProviderClient displayNameProvider;

    /// <summary>
    /// Raised with no arguments after allIgnores has been replaced; listeners call ListIgnores to
    /// read the new contents.
    /// </summary>
    public event Action OnIgnoreListChanged;

    public int MaxIgnoreCount
    {
        get
        {
            return characterData.maxIgnoreCount;
        }
    }

    /// <summary>
    /// Hands out the current array itself; because updates assign a new array rather than editing
    /// this one, an enumeration already running keeps reading the old list. Valid only after Start
    /// has set allIgnores.
    /// </summary>
    public IEnumerable<Ignore> ListIgnores()
    {
        return allIgnores.AsEnumerable();
    }

    private void Start()
    {
        // Needs a NetworkUserClientState on the same GameObject whose Character is set by now;
        // MaxIgnoreCount and the friend check in AddIgnore read this field.
        characterData = GetComponent<NetworkUserClientState>().Character;

        // get the initial ignore list value, and set up a change handler
        allIgnores = characterData.ignoreList;
        characterData.AddChangeHandler(
            "ignoreList",
            delegate(object subject, StringBuilder property, object oldValue, object newValue)
                {
                    // The as-cast yields null if the new value is not an Ignore array.
                    allIgnores = newValue as Ignore[];
                    if (OnIgnoreListChanged != null)
                    {
                        OnIgnoreListChanged.Invoke();
                    }
                });

        groupingUser = GetComponent<GroupingUserClient>();
    }

    private void OnEnable()
    {
        DebugCommands.Register(
            DbgCmd.add_ignore,
            false,
            "add_ignore displayName",
            (a, b) =>
                {
                    // Splitting on single spaces makes args[1] only the first word after the
                    // command, so a name containing a space is cut at that space.
                    string[] args = a.Split(new[] { ' ' });
                    if (args.Length < 2)
                    {
                        return "Usage: add_ignore displayName";
                    }

                    // The result is only written to the log, and the returned text is the same
                    // whatever the outcome; local rejections are logged before this returns.
                    AddIgnore(
                        args[1],
                        (AddIgnoreResponse result) =>
                            {
                                Debug.LogError("Add Ignore Response: " + result);
                            });
                    return "Ignore Added";
                });

        DebugCommands.Register(
            DbgCmd.remove_ignore,
            false,
            "remove_ignore ignoreId/displayName",
            (a, b) =>
                {
                    string[] args = a.Split(new[] { ' ' });
                    if (args.Length < 2)
                    {
                        return "Usage: remove_ignore ignoreId/displayName";
                    }

                    // The first entry matching either the exact, un-normalised display name or a
                    // numeric id wins; for example "remove_ignore 42" removes the entry with id 42
                    // unless an earlier entry is named "42".
                    foreach (Ignore ignore in allIgnores)
                    {
                        int intId;
                        if (ignore.displayName == args[1]
                            || (Int32.TryParse(args[1], out intId) && ignore.id == intId))
                        {
                            // The entry comes from allIgnores itself, so the reference match in
                            // RemoveIgnore(Ignore) finds it.
                            RemoveIgnore(ignore);
                            return "Ignore " + ignore.displayName + " removed";
                        }
                    }
                    return "No matching ignore found";
                });

        DebugCommands.Register(
            DbgCmd.list_ignores,
            false,
            "list_ignores",
            (a, b) =>
                {
                    StringBuilder sb = new StringBuilder();
                    foreach (Ignore ignore in allIgnores)
                    {
                        sb.Append(ignore.id).Append(' ').Append(ignore.displayName);
                        sb.Append("\n");
                    }
                    return sb.ToString();
                });
    }

    /// <summary>
    /// Undoes each of the three registrations made in OnEnable.
    /// </summary>
    private void OnDisable()
    {
        DebugCommands.Unregister(DbgCmd.add_ignore);
        DebugCommands.Unregister(DbgCmd.remove_ignore);
        DebugCommands.Unregister(DbgCmd.list_ignores);
    }

    public void AddIgnore(string displayName, Action<AddIgnoreResponse> addIgnoreCallback)
    {
        // Checks run in a fixed order and the first failure answers through the callback at once
        // with no RPC: request pending, list full, invalid name, self, already ignored, group
        // member, friend. Name comparisons use normalised forms, so two spellings that normalise
        // alike count as the same player.
        if (lastAddIgnoreCallback != null)
        {
            addIgnoreCallback(AddIgnoreResponse.IGNORE_CURRENTLY_IN_PROGRESS);
            return;
        }

        // Entries flagged pendingRemoval still count until the server sends a new list; with
        // MaxIgnoreCount 50 and 50 entries the result is NOT_ENOUGH_SPACE.
        if (allIgnores.Length >= MaxIgnoreCount)
        {
            addIgnoreCallback(AddIgnoreResponse.NOT_ENOUGH_SPACE);
            return;
        }

        if (!DisplayNameValidator.IsValidNewDisplayName(displayName))
        {
            addIgnoreCallback(AddIgnoreResponse.NAME_INVALID);
            return;
        }

        string normalisedDisplayName = DisplayNameValidator.ToNormalisedDisplayName(displayName);
        if (normalisedDisplayName == displayNameProvider.displayName.DisplayNameNormalised)
        {
            addIgnoreCallback(AddIgnoreResponse.IS_SELF);
            return;
        }

        foreach (Ignore ignore in allIgnores)
        {
            if (normalisedDisplayName == DisplayNameValidator.ToNormalisedDisplayName(ignore.displayName))
            {
                addIgnoreCallback(AddIgnoreResponse.ALREADY_AN_IGNORE);
                return;
            }
        }

        if (groupingUser.IsInGroupWith(normalisedDisplayName))
        {
            addIgnoreCallback(AddIgnoreResponse.IS_IN_GROUP);
            return;
        }

        foreach (Friend friend in characterData.friendList)
        {
            if (normalisedDisplayName == DisplayNameValidator.ToNormalisedDisplayName(friend.displayName))
            {
                addIgnoreCallback(AddIgnoreResponse.IS_FRIEND);
                return;
            }
        }

        // Storing the callback is what makes later calls get IGNORE_CURRENTLY_IN_PROGRESS; the
        // server receives the name as typed, not normalised.
        lastAddIgnoreCallback = addIgnoreCallback;
        networkView.RPC("AddIgnore", uLink.RPCMode.Server, displayName);
    }

    [RPC]
    private void AddIgnoreResp(AddIgnoreResponse result)
    {
        // The field is cleared only after the callback returns, so an AddIgnore made from inside
        // the callback is still told a request is in progress.
        lastAddIgnoreCallback.Invoke(result);
        lastAddIgnoreCallback = null;
    }

    public RemoveIgnoreResponse RemoveIgnore(string displayName)
    {
        // SUCCESS means the removal request was sent, not confirmed; a name that normalises to
        // null gives NAME_NOT_FOUND, no match gives NOT_AN_IGNORE.
        string normalisedDisplayName = DisplayNameValidator.ToNormalisedDisplayName(displayName);
        if (normalisedDisplayName == null)
        {
            return RemoveIgnoreResponse.NAME_NOT_FOUND;
        }

        for (int i = 0; i < allIgnores.Length; ++i)
        {
            if (DisplayNameValidator.ToNormalisedDisplayName(allIgnores[i].displayName) == normalisedDisplayName)
            {
                RemoveIgnore(i);
                return RemoveIgnoreResponse.SUCCESS;
            }
        }
        return RemoveIgnoreResponse.NOT_AN_IGNORE;
    }

    public RemoveIgnoreResponse RemoveIgnore(Ignore ignore)
    {
        // Matches by reference, so an Ignore kept from an array the change handler has since
        // replaced gives NOT_AN_IGNORE.
        for (int i = 0; i < allIgnores.Length; ++i)
        {
            if (ReferenceEquals(allIgnores[i], ignore))
            {
                RemoveIgnore(i);
                return RemoveIgnoreResponse.SUCCESS;
            }
        }
        return RemoveIgnoreResponse.NOT_AN_IGNORE;
    }

    private void RemoveIgnore(int index)
    {
        Ignore ignore = allIgnores[index];
        // The entry stays in allIgnores, only flagged, until the server publishes the updated
        // list.
        ignore.pendingRemoval = true;
        networkView.RPC("RemoveIgnore", uLink.RPCMode.Server, ignore.id);
    }

    private CharacterData characterData;

    private GroupingUserClient groupingUser;

    private Ignore[] allIgnores;

    /// <summary>
    /// Non-null while an add request waits for the server's answer.
    /// </summary>
    private Action<AddIgnoreResponse> lastAddIgnoreCallback = null;
}
