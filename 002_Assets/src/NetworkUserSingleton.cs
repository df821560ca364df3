/*
 * Registry singleton that holds the local owner network user and the faction provider taken from
 * it. GetFaction reads the faction through that provider, and OnNetworkUserReady listeners are
 * notified each time the owner is set while any are subscribed.
 */
using System;
using Logging;

public class NetworkUserSingleton : RegistrySingleton<NetworkUserSingleton> {
    public static event Action<NetworkUserClient> OnNetworkUserReady;
	private UserFactionProviderClient factionProvider;

	private NetworkUserClient ownerNetworkUser;
	public NetworkUserClient OwnerNetworkUser {
		get { return this.ownerNetworkUser; }
		set {
			this.ownerNetworkUser = value;
			// The faction provider is cached from the owner network user; listeners are
			// notified when any are subscribed.
			if (null != OnNetworkUserReady) {
				this.factionProvider = this.ownerNetworkUser.GetComponent<UserFactionProviderClient>();
				OnNetworkUserReady(this.ownerNetworkUser);
			} else {
                this.factionProvider = (null != this.ownerNetworkUser) ? this.ownerNetworkUser.GetComponent<UserFactionProviderClient>() : null;
			}
		}
	}

	/// <summary>
	/// With no cached provider it returns UNKNOWN, logging a warning unless verbose is false.
	/// </summary>
	public Faction GetFaction(bool verbose = true) {
		if (this.factionProvider == null) {
			if (verbose) {
                Logger.Warning(GameLog.PLAYER, "User Faction is 'Unknown'");
			}
			return Faction.UNKNOWN;
		}
		return this.factionProvider.GetFaction();
	}
}
