/*
 * Plain state for one private chat tab: the name, unread count, its widget, and whether going
 * offline closes it.
 */
using UnityEngine;

public partial class Chat
{
    public class PrivateChatTab
    {
        public string name = string.Empty;
        public int unreadCount;
        public TUUIPrivateChatComponent prefab;
        public bool keepIfUserOffline;

        private void Start()
        {
        }

        private void Update()
        {
        }
    }
}
