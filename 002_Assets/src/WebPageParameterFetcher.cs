/*
 * Fetches client parameters in a browser build by calling the page's FetchClientParameters
 * function through Application.ExternalCall. Values arrive through the public setters, which write
 * into the shared parameters object, and EndClientParameters hands that object to the success
 * callback. If EndClientParameters has not run within five seconds, the failure callback fires
 * instead; awaitingResponse records whether the timeout still applies.
 */
using System;
using System.Collections;
using UnityEngine;

public class WebPageParameterFetcher : ClientParameterFetcher
{
    protected bool awaitingResponse;
    protected Action<ClientParameters> successCallback;
    protected Action<string> failureCallback;

    public override void Fetch(Action<ClientParameters> _successCallback, Action<string> _failureCallback)
    {
        successCallback = _successCallback;
        failureCallback = _failureCallback;

        // Clear the previous prefetched values
        parameters.webCdnAddress = null;
        parameters.gameCdnAddress = null;

        awaitingResponse = true;
        Application.ExternalCall("FetchClientParameters");
        // The timeout is armed after the external call; an EndClientParameters call that comes
        // first clears awaitingResponse, so the delayed check then does nothing.
        StartCoroutine(DelayedAction(5, () =>
        {
            if (awaitingResponse)
            {
                Debug.LogWarning("WebPageParameterFetcher: Timed out waiting for response");
                awaitingResponse = false;

                failureCallback("There was an error loading Transformers Universe, please reload the game from the website.");
            }
        }));
    }

    private IEnumerator DelayedAction(int timeInSecondsToDelay, Action delayedAction)
    {
        yield return new WaitForSeconds(timeInSecondsToDelay);
        delayedAction();
    }

    public void SetLobbyHost(string host)
    {
        if (!StringExtensions.IsNullOrWhiteSpace(host))
        {
            // A non-blank host becomes both the default lobby and the only entry in the lobby
            // list; blank input leaves both unchanged.
            LobbyAddress lobby = new LobbyAddress(host);
            parameters.defaultLobby = lobby;
            parameters.lobbyHosts = new LobbyAddress[] { lobby };
        }
    }

    public void SetSSOKey(string key)
    {
        parameters.ssoKey = key;
    }

    public void SetSelectedFaction(int inputValue)
    {
        // Values outside the Faction enum are ignored, which leaves the earlier value, UNKNOWN by
        // default.
        if (Enum.IsDefined(typeof(Faction), inputValue))
        {
            parameters.selectedFaction = (Faction)Enum.ToObject(typeof(Faction), inputValue);
        }
    }

    public void SetWebBrowser(string browser)
    {
        if (!StringExtensions.IsNullOrWhiteSpace(browser))
        {
            parameters.webBrowser = browser;
        }
    }

    public void SetWebCdnAddress(string address)
    {
        if (!StringExtensions.IsNullOrWhiteSpace(address))
        {
            parameters.webCdnAddress = address;
        }
    }
    
    public void SetCdnAddress(string address)
    {
        SetGameCdnAddress(address);
    }

    public void SetGameCdnAddress(string address)
    {
        if (!StringExtensions.IsNullOrWhiteSpace(address))
        {
            parameters.gameCdnAddress = address;
        }
    }

    public void SetCdnUrlSigningPassPhrase(string passPhrase)
    {
        SetGameCdnUrlSigningPassPhrase(passPhrase);
    }

    public void SetGameCdnUrlSigningPassPhrase(string passPhrase)
    {
        if (!StringExtensions.IsNullOrWhiteSpace(passPhrase))
        {
            parameters.gameCdnUrlSigningPassPhrase = passPhrase;
        }
    }

    public void SetBundleIndexVersion(string _indexVersion)
    {
        try
        {
            // Convert.ToInt32 returns 0 for null; text that is not a number or is out of range is
            // logged and leaves the earlier value.
            parameters.bundleIndexVersion = Convert.ToInt32(_indexVersion);
        }
        catch (Exception ex)
        {
            Debug.LogError("WebPageParameterFetcher: Unable to convert BundleIndexVersion to Int32: " + _indexVersion + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
        }
    }

    public void SetBundleIndexCrc(string _indexCrc)
    {
        try
        {
            parameters.bundleIndexCrc = Convert.ToInt32(_indexCrc);
        }
        catch (Exception ex)
        {
            Debug.LogError("WebPageParameterFetcher: Unable to convert BundleIndexCrc to Int32: " + _indexCrc + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
        }
    }

    public void EndClientParameters(string noop /* works around a U3D bug */)
    {
        awaitingResponse = false;
        successCallback(parameters);
    }
}
