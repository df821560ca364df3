/*
 * Turns one chat message into text for its NGUI label. LinkPrefab stores the message and picks a
 * localized format first by filter and then by sender type. The private and group tabs separate
 * server, own and other messages, and group messages from the first listed group member get the
 * leader format. Inter-faction global separates own messages from others, while radio and system
 * use one form each. The remaining filters depend on whether there is a sender name. Every result
 * begins with the message colour in square brackets, which NGUI reads as a colour tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class TUUIChatMessage : MonoBehaviour
{
	public void LinkPrefab(ChatMessage m, TUUIChat cMan)
	{
		this.message = m;
		if (this.message.filter == ChatFilter.tabPrivate)
		{
			// Server messages show only colour and text, with no format string.
			if (this.message.type == TextType.server)
			{
				this.label.text = "[" + this.message.color + "]" + this.message.text;
			}
			else if (this.message.type == TextType.owner)
			{
				// The own-message private format takes three arguments: sender, target and text.
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxPrivateYouMessage), this.message.fromString, this.message.targetString, this.message.text)
				});
			}
			else
			{
				this.label.text = "[" + this.message.color + "]" + string.Format(TextManager.Text(TextID.ChatBoxFriendMessage), this.message.fromString, this.message.text);
			}
		}
		else if (this.message.filter == ChatFilter.tabGroup)
		{
			if (this.message.type == TextType.server)
			{
				this.label.text = "[" + this.message.color + "]" + this.message.text;
			}
			else if (this.message.type == TextType.owner)
			{
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxGroupYouMessage), this.message.fromString, this.message.text)
				});
			}
			else if (cMan.groupingUser.Members.Count<KeyValuePair<GroupMemberInfo, GameObject>>() > 0 && cMan.groupingUser.Members.First<KeyValuePair<GroupMemberInfo, GameObject>>().Key.displayName.Equals(this.message.fromString, StringComparison.OrdinalIgnoreCase))
			{
				// This branch is taken when the sender matches, ignoring case, the display name of
				// the first entry in Members. The Count check before it keeps First from throwing
				// on an empty group.
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxGroupLeaderMessage), this.message.fromString, this.message.text)
				});
			}
			else
			{
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxGroupMessage), this.message.fromString, this.message.text)
				});
			}
		}
		else if (this.message.filter == ChatFilter.tabGlobalInterFaction)
		{
			if (this.message.type == TextType.owner)
			{
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxGlobalYouMessage), this.message.fromString, this.message.text)
				});
			}
			else
			{
				this.label.text = string.Concat(new string[]
				{
					"[",
					this.message.color,
					"]",
					string.Format(TextManager.Text(TextID.ChatBoxGlobalMessage), this.message.fromString, this.message.text)
				});
			}
		}
		else if (this.message.filter == ChatFilter.tabGlobalRadio)
		{
			// Radio ignores the message type, so own messages and others' messages share the voice
			// format.
			this.label.text = string.Concat(new string[]
			{
				"[",
				this.message.color,
				"]",
				string.Format(TextManager.Text(TextID.ChatBoxVoicePrefix), this.message.fromString, this.message.text)
			});
		}
		else if (this.message.filter == ChatFilter.tabSystem)
		{
			this.label.text = "[" + this.message.color + "]" + this.message.text;
		}
		else if (this.message.filter == ChatFilter.tabInfo && this.message.faction != Faction.UNKNOWN && this.message.fromString != null)
		{
			// For Info messages with a known faction and a sender, the "[-]" closes the colour tag
			// before the text. The sender stays coloured while the text takes the label's default
			// colour.
			this.label.text = string.Concat(new string[]
			{
				"[",
				this.message.color,
				"]",
				string.Format(TextManager.Text(TextID.ChatBoxAllGlobalMessage), this.message.fromString, "[-]" + this.message.text)
			});
		}
		else if (this.message.fromString != null)
		{
			// Any other filter with a sender, including Info messages with an unknown faction,
			// uses the same format without closing the colour.
			this.label.text = string.Concat(new string[]
			{
				"[",
				this.message.color,
				"]",
				string.Format(TextManager.Text(TextID.ChatBoxAllGlobalMessage), this.message.fromString, this.message.text)
			});
		}
		else
		{
			// Without a sender name, only colour and text are shown.
			this.label.text = "[" + this.message.color + "]" + this.message.text;
		}
	}

	public ChatMessage message;

	public UILabel label;
}
