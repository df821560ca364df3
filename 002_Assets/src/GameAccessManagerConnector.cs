/*
 * Fetches the lobby list from a fixed address with a coroutine. It sorts the response into a
 * maintenance status, a request error, an empty body, a missing or non-JSON content type, or a
 * parsed lobby array. The results stay in public properties, and IsFetching stays true while a
 * fetch runs. Connect starts a fetch and a second coroutine that waits for it to end, then passes
 * either a ClientParameters built from the lobbies or a failure message to the matching callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jboy;
using UnityEngine;

public class GameAccessManagerConnector : MonoBehaviour
{
	private const string WebAddress = "https://www.portal.example/game/public/availablegames/";

	private const string OfflineMessage = "Transformers Universe is currently offline, please check the website for more details.";

	private const string NoContentType = "There was an error loading Transformers Universe; the Lobby selection server did not return a content type. Please check your internet connection.";

	private const string InvalidContentType = "There was an error loading Transformers Universe; the Lobby selection server returned an invalid content type: \"{0}\" (expected: \"{1}\"). Please check your internet connection.";

	private const string ErrorMessage = "There was an error loading Transformers Universe; the Lobby selection server returned an error: {0}. Please check your internet connection.";

	private const string NoDataMessage = "There was an error loading Transformers Universe; the Lobby selection server returned no data. Please check your internet connection.";

	private const string MimeTypeJson = "application/json";

	public bool IsFetching { get; private set; }

	public bool GameOffline { get; private set; }

	public string Message { get; private set; }

	public LobbyAddress[] Lobbies { get; private set; }

	public LobbyAddress DefaultLobby { get; private set; }

	public void Fetch()
	{
		// A call made while a fetch is running does nothing.
		if (!IsFetching)
		{
			IsFetching = true;
			StartCoroutine(Connect());
		}
	}

	public static GameAccessManagerConnector Create()
	{
		return new GameObject("GameAccessManagerConnector").AddComponent<GameAccessManagerConnector>();
	}

	/// <summary>
	/// Fetches the lobby list, then hands on the client parameters built from it and the given CDN
	/// address and index version, or the message of a failed fetch.
	/// </summary>
	public void Connect(string lobbyHost, string gameCdnAddress, int bundleIndexVersion, Action<ClientParameters> successCallback, Action<string> failureCallback)
	{
		// If a fetch is already running, Fetch returns at once and HandOn waits for that fetch
		// instead.
		Fetch();
		StartCoroutine(HandOn(gameCdnAddress, bundleIndexVersion, successCallback, failureCallback));
	}

	private IEnumerator HandOn(string gameCdnAddress, int bundleIndexVersion, Action<ClientParameters> successCallback, Action<string> failureCallback)
	{
		while (IsFetching)
		{
			yield return null;
		}
		if (GameOffline)
		{
			// Message is null after a parse exception, so the offline text stands in for it.
			failureCallback(Message ?? OfflineMessage);
			yield break;
		}
		ClientParameters clientParameters = new ClientParameters();
		clientParameters.defaultLobby = DefaultLobby;
		clientParameters.lobbyHosts = Lobbies;
		// A blank CDN address leaves the ClientParameters default in place.
		if (!StringExtensions.IsNullOrWhiteSpace(gameCdnAddress))
		{
			clientParameters.gameCdnAddress = gameCdnAddress;
		}
		clientParameters.bundleIndexVersion = bundleIndexVersion;
		successCallback(clientParameters);
	}

	private IEnumerator Connect()
	{
		try
		{
			// Starts from the failure state: only a successful parse sets GameOffline to false, so
			// any early exit counts as offline.
			GameOffline = true;
			Message = null;
			Lobbies = null;
			DefaultLobby = null;
			Debug.Log("[GameAccessManager] Fetching from: https://www.portal.example/game/public/availablegames/");
			using WWW www = new WWW("https://www.portal.example/game/public/availablegames/");
			while (!www.isDone)
			{
				yield return null;
			}
			int? statusCode = WWWExtensions.GetStatusCode(www);
			if (statusCode.HasValue && statusCode == 503)
			{
				Debug.Log("[GameAccessManager] Game is down for maintenance (503)");
				Message = "Transformers Universe is currently offline, please check the website for more details.";
			}
			else if (!StringExtensions.IsNullOrWhiteSpace(www.error))
			{
				Debug.LogError("[GameAccessManager] Error fetching: " + www.error);
				Message = $"There was an error loading Transformers Universe; the Lobby selection server returned an error: {www.error}. Please check your internet connection.";
			}
			else if (StringExtensions.IsNullOrWhiteSpace(www.text))
			{
				Debug.LogError("[GameAccessManager] No data returned when fetching");
				Message = "There was an error loading Transformers Universe; the Lobby selection server returned no data. Please check your internet connection.";
			}
			else
			{
				string contentType = WWWExtensions.GetContentType(www);
				if (StringExtensions.IsNullOrWhiteSpace(contentType))
				{
					Debug.LogError("[GameAccessManager] No content type returned");
					Message = "There was an error loading Transformers Universe; the Lobby selection server did not return a content type. Please check your internet connection.";
				}
				else if (!contentType.StartsWith("application/json"))
				{
					Debug.LogError("[GameAccessManager] Invalid content type from Lobby selection server: " + contentType);
					Message = $"There was an error loading Transformers Universe; the Lobby selection server returned an invalid content type: \"{contentType}\" (expected: \"{"application/json"}\"). Please check your internet connection.";
				}
				else
				{
					try
					{
						List<LobbyAddress> lobbies = new List<LobbyAddress>();
						JsonReader reader = new JsonReader(www.text);
						reader.ReadObjectStart();
						// Expects {"lobbies":[{"name":...,"lobbyUrl":...},...]}, and "lobbies"
						// must be the first property.
						if (reader.ReadPropertyName() != "lobbies")
						{
							throw new JsonException("No lobbies found");
						}
						reader.ReadArrayStart();
						while (reader.TryReadObjectStart())
						{
							string lobbyName = null;
							string lobbyUrl = null;
							string propertyName;
							while (reader.TryReadPropertyName(out propertyName))
							{
								switch (propertyName)
								{
								// Unknown properties are skipped, and so are name or lobbyUrl
								// values that are not strings.
								default:
									JsonReaderWriterExtensions.SkipObject(reader, null);
									break;
								case "lobbyUrl":
									if (!reader.TryReadString(out lobbyUrl))
									{
										JsonReaderWriterExtensions.SkipObject(reader, null);
									}
									break;
								case "name":
									if (!reader.TryReadString(out lobbyName))
									{
										JsonReaderWriterExtensions.SkipObject(reader, null);
									}
									break;
								}
							}
							reader.TryReadObjectEnd();
							// Entries without a URL are dropped; the name may stay null.
							if (!StringExtensions.IsNullOrWhiteSpace(lobbyUrl))
							{
								lobbies.Add(new LobbyAddress(lobbyName, lobbyUrl));
							}
						}
						reader.TryReadArrayEnd();
						reader.TryReadObjectEnd();
						if (lobbies.Count == 0)
						{
							Debug.LogError("[GameAccessManager] No Lobby Urls found in Json (game access is disabled)" + Environment.NewLine + www.text);
							Message = "Transformers Universe is currently offline, please check the website for more details.";
							// An empty lobby list is reported with the offline message, and the
							// finally block still clears IsFetching.
							yield break;
						}
						Lobbies = lobbies.ToArray();
						// The first lobby in the response becomes the default.
						DefaultLobby = Lobbies[0];
						GameOffline = false;
					}
					catch (Exception ex)
					{
						Debug.LogError("[GameAccessManager] Exception deserialising client parameter Json" + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
					}
				}
			}
		}
		finally
		{
			// Runs on every exit, including yield break and exceptions, which lets HandOn
			// continue.
			IsFetching = false;
		}
	}
}
