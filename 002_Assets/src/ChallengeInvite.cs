/*
 * Serializable record of a challenge between two players, with the time it was sent.
 */
using System;

[Serializable]
public class ChallengeInvite
{
	public string senderDisplayName;
	public long senderID;
	public string receiverDisplayName;
	public long receiverID;
	public DateTime timeSent;
}
