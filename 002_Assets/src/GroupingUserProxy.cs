/*
 * Reports whether the proxied character is in a group, and whether that group lists the local
 * player's display name. It reads the group info and the local display name once, in Start.
 */
using System.Linq;
using UnityEngine;
using WelreLia;

internal class GroupingUserProxy : GroupingLoggableBehaviour
{
    private GroupInfo groupInfo;
    private string ownerDisplayName;

    public bool InGroup
    {
        get
        {
            return this.groupInfo.members.Length != 0;
        }
    }

    public bool InSameGroup
    {
        get
        {
            // Members are matched by display name only, and an empty member list gives false.
            return this.groupInfo.members.FirstOrDefault(a => a.displayName == ownerDisplayName) != null;
        }
    }

    private void Start()
    {
        this.groupInfo = this.GetComponent<NetworkUserProxyState>().Character.groupInfo;
        this.ownerDisplayName = IGameUI.GetDisplayName();
    }
}
