/*
 * Defines the contract for obtaining the client's startup parameters, and the data carriers those
 * parameters fill. A fetcher is a MonoBehaviour, so subclasses can run coroutines; a subclass
 * fills the shared parameters object and hands it to successCallback, or reports a message through
 * failureCallback. ClientParameters holds lobby addresses, the sign-on key, faction, browser, CDN
 * addresses and bundle index data, with defaults for the two CDN addresses. LobbyAddress is an
 * immutable name and url pair whose url cannot be null.
 */
using System;
using UnityEngine;

public abstract class ClientParameterFetcher : MonoBehaviour
{
    /// <summary>
    /// Each fetcher has one object, created with the field defaults; subclasses write into it and
    /// pass this same instance on.
    /// </summary>
    protected ClientParameters parameters = new ClientParameters();

    public abstract void Fetch(Action<ClientParameters> successCallback, Action<string> failureCallback);
}

public class ClientParameters
{
    public LobbyAddress defaultLobby;
    public LobbyAddress[] lobbyHosts;
    public string ssoKey;
    public Faction selectedFaction = Faction.UNKNOWN;
    public string webBrowser;
    public string webCdnAddress = "http://cdn.portal.example";
    public string gameCdnAddress = "http://gamecdn.portal.example";
    public string gameCdnUrlSigningPassPhrase;
    public int bundleIndexVersion;
    public int bundleIndexCrc;
    public bool HasDefaultLobby { get { return defaultLobby != null; } }
    /// <summary>
    /// Zero when lobbyHosts is null, so callers can loop up to LobbyCount without a null check.
    /// </summary>
    public int LobbyCount { get { return lobbyHosts != null ? lobbyHosts.Length : 0; } }

    public override string ToString() {
        var sb = new System.Text.StringBuilder("[ClientParameters]: " + Environment.NewLine);
        sb.Append("\tdefaultLobby: ").Append(defaultLobby == null ? "<null>" : defaultLobby.ToString()).Append(Environment.NewLine);

        sb.Append("\tlobbyHosts: ")
            .Append(lobbyHosts == null ? "<null>" : string.Empty).Append(Environment.NewLine);
        if (lobbyHosts == null) {
            sb.Append("<null>").Append(Environment.NewLine);
        }
        else if (lobbyHosts.Length == 0) {
            sb.Append("None").Append(Environment.NewLine);
        }
        else {
            foreach (LobbyAddress host in lobbyHosts) {
                sb.Append("\t\t").Append(host.ToString());
            }
        }

        // The key itself is never written: a null key is shown through NullSafeToString, and any
        // other value, even an empty one, is shown as <hidden>.
        sb.Append("\tssoKey: ").Append(ssoKey == null ? StringExtensions.NullSafeToString(ssoKey) : "<hidden>").Append(Environment.NewLine);
        sb.Append("\tselectedFaction: Faction.").Append(selectedFaction.ToString()).Append(Environment.NewLine);
        sb.Append("\twebBrowser: ").Append(StringExtensions.NullSafeToString(webBrowser)).Append(Environment.NewLine);
        sb.Append("\twebCdnAddress: ").Append(StringExtensions.NullSafeToString(webCdnAddress)).Append(Environment.NewLine);
        sb.Append("\tgameCdnAddress: ").Append(StringExtensions.NullSafeToString(gameCdnAddress)).Append(Environment.NewLine);
        sb.Append("\tgameCdnUrlSigningPassPhrase: ").Append(gameCdnUrlSigningPassPhrase == null ? StringExtensions.NullSafeToString(gameCdnUrlSigningPassPhrase) : "<hidden>").Append(Environment.NewLine);
        sb.Append("\tbundleIndexVersion: ").Append(bundleIndexVersion).Append(Environment.NewLine);
        sb.Append("\tbundleIndexCrc: ").Append(bundleIndexCrc);

        return sb.ToString();
    }
}

public sealed class LobbyAddress
{
    public readonly string Name;
    public readonly string Url;

    public LobbyAddress(string _name, string _url)
    {
        // Only the url is required; a null name is allowed, and ToString prints it through
        // NullSafeToString.
        if (_url == null) { throw new ArgumentException("Url invalid", "_url"); }

        Name = _name;
        Url = _url;
    }

    public LobbyAddress(string _url) : this(null, _url) { }

    public override string ToString()
    {
        return "{Name: " + StringExtensions.NullSafeToString(Name) + ", Url: " + StringExtensions.NullSafeToString(Url) + "}";
    }
}
