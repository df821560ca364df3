/*
 * Boots the client. On Start it builds client parameters, either from a valid local config file or
 * from a parameter fetcher component. It installs the bundle URL translator and the bundle index
 * version provider that the bundle loading code calls later, starts uploading leftover crash
 * reports, and then additively loads the patcher scene. A failed fetch stores its message and
 * switches to the fail scene. Later, LoadClientBundle shows the loading screen and runs a
 * coroutine that finishes preloading localization before it lets the client scene activate. The
 * loader also serves as BundleLoader's download failure hook, showing or hiding a sliding warning
 * bar.
 */
using Ionic.Zlib;
using Jboy;
using Logging;
using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Text;
using UnityEngine;

public sealed class ClientLoader : MonoBehaviour, IDownloadFailureHooks
{
	/// <summary>
	/// Set only by the first Awake that reaches the assignment, so Instance keeps pointing at that
	/// loader. It stays null if the Awake hook returns true.
	/// </summary>
	private static ClientLoader _clientLoader;

	/// <summary>
	/// Used both as the bundle name passed to BundleLoader.LoadAsync and as the scene loaded from
	/// that bundle.
	/// </summary>
	public string clientSceneName;

	public string patcherSceneName;

	public string failSceneName;

	/// <summary>
	/// Becomes true once the localization bundle has been handed to TextManager. It is copied into
	/// a failure bar created afterwards, so that bar can switch to localized text.
	/// </summary>
	private bool gotText;

	/// <summary>
	/// Shown by LoadClientBundle and destroyed either when the fail scene loads or when
	/// OnScreenHasContent reports content. After destruction it is null, so it cannot be shown
	/// again.
	/// </summary>
	public GameObject m_LoadingScreen;

	/// <summary>
	/// Created on the first download failure and reused for every later failure.
	/// </summary>
	private DownloadFailureUi downloadFailureUi;

	public static ClientLoader Instance
	{
		get
		{
			return _clientLoader;
		}
	}

	/// <summary>
	/// Loaded from Resources in Start. GetPlatform, GetPatchingPlatform and GetBuildRevision read
	/// it, so they need Start to have run first.
	/// </summary>
	public BuildData ClientBuildData { get; private set; }

	/// <summary>
	/// Null until Start fills it from the config file or the fetch succeeds. Until then the CDN
	/// getters return an empty string.
	/// </summary>
	public ClientParameters clientParameters { get; private set; }

	/// <summary>
	/// Set by the fetch failure callback before the fail scene loads, so that scene can read it.
	/// </summary>
	public string LoadFailureMessage { get; private set; }

	// ============= code below is injected by TFU-Mod ============
	void IDownloadFailureHooks.OnFailedToDownload()
	{
		ShowDownloadFailureUi();
	}

	void IDownloadFailureHooks.OnSucceededAfterFailures()
	{
		HideDownloadFailureUi();
	}
	// ============ code above is injected by TFU-Mod =============

	// ============= code below is injected by TFU-Mod ============
	private void Awake()
	{
		// When this hook returns true, the rest of Awake is skipped. Neither the instance nor the
		// failure hooks are then registered here.
		if (TFUMod.Hooks.ClientLoaderAwake(this)) return;
		if (_clientLoader == null)
			_clientLoader = this;
		// Lets BundleLoader call OnFailedToDownload and OnSucceededAfterFailures on this loader.
		BundleLoader.downloadFailureHooks = this;
	}
	// ============ code above is injected by TFU-Mod =============

	private void Start()
	{
		// Keeps the loader alive when LoadFailScene replaces the loaded scenes with
		// Application.LoadLevel.
		UnityEngine.Object.DontDestroyOnLoad(this);
		ClientBuildData = (BuildData)Resources.Load("BuildData");

		// ============= code below is injected by TFU-Mod ============
		TFUMod.Hooks.CacheAuthorize("Transformers Universe", "http://www.portal.example/", 4294967296L, 1437177599,
			"CACHE_AUTHORIZATION_SIGNATURE");
		// ============ code above is injected by TFU-Mod =============
		
		if (ClientConfig.Instance.ValidFileExists)
		{
			// Only the values the config file actually contains are copied, so every other field
			// keeps the ClientParameters default.
			clientParameters = new ClientParameters();
			if (ClientConfig.Instance.HasLobbyHost)
			{
				LobbyAddress defaultLobby = new LobbyAddress(ClientConfig.Instance.LobbyHost);
				clientParameters.defaultLobby = defaultLobby;
				// The lobby list then holds exactly one entry, the same object as the default
				// lobby.
				clientParameters.lobbyHosts = new LobbyAddress[1] { defaultLobby };
			}
			if (ClientConfig.Instance.HasWebCdnAddress)
			{
				clientParameters.webCdnAddress = ClientConfig.Instance.WebCdnAddress;
			}
			if (ClientConfig.Instance.HasGameCdnAddress)
			{
				clientParameters.gameCdnAddress = ClientConfig.Instance.GameCdnAddress;
			}
			if (ClientConfig.Instance.HasGameCdnUrlSigningPassPhrase)
			{
				clientParameters.gameCdnUrlSigningPassPhrase = ClientConfig.Instance.GameCdnUrlSigningPassPhrase;
			}
			// An address plus a passphrase gives a SignedCdnUrlProvider. An address alone gives a
			// CdnUrlProvider. A blank address gives a DirectUrlProvider.
			UrlProvider bundleUrlBuilder = GetBundleUrlBuilder(clientParameters.gameCdnAddress, clientParameters.gameCdnUrlSigningPassPhrase);
			SharedBundle.bundleUrlTranslator = bundleUrlBuilder.GetUrl;
			// Each call creates a new BundleIndexVersion. If GetIndexVersionAndCrc returns false,
			// version and crc keep their default values.
			BundleLoader.bundleIndexVersionProvider = () =>
			{
				var bundleIndexVersion = ScriptableObject.CreateInstance<BundleIndexVersion>();
				int indexVer, indexCrc;
				if (StandaloneParameterFetcher.GetIndexVersionAndCrc(out indexVer, out indexCrc)) {
					bundleIndexVersion.version = indexVer;
					bundleIndexVersion.crc = indexCrc;
				}
				return bundleIndexVersion;
			};
			// The uploads use UploadDataAsync, so the patcher scene load does not wait for them to
			// finish.
			BuildAndUploadCrashReports();
			LoadPatcherScene();
		}
		else
		{
			// ============= code below is injected by TFU-Mod ============
			BuildAndUploadCrashReports();
			// ============ code above is injected by TFU-Mod =============
			var parameterFetcher = gameObject.AddComponent<StandaloneParameterFetcher>();
			parameterFetcher.Fetch(delegate(ClientParameters _clientParameters)
			{
				// The fetcher component is destroyed in both the success and the failure callback
				// once it has answered.
				UnityEngine.Object.Destroy(parameterFetcher);
				clientParameters = _clientParameters;
				SharedBundle.bundleUrlTranslator = GetBundleUrlBuilder(clientParameters.gameCdnAddress, clientParameters.gameCdnUrlSigningPassPhrase).GetUrl;
				// Unlike the config path, the version and crc come from the fetched parameters,
				// which are read through the property each time the provider is called.
				BundleLoader.bundleIndexVersionProvider = () =>
				{
					var bundleIndexVersion = ScriptableObject.CreateInstance<BundleIndexVersion>();
					bundleIndexVersion.version = clientParameters.bundleIndexVersion;
					bundleIndexVersion.crc = clientParameters.bundleIndexCrc;
					return bundleIndexVersion;
				};
				LoadPatcherScene();
			}, delegate(string error)
			{
				LoadFailureMessage = error;
				UnityEngine.Object.Destroy(parameterFetcher);
				LoadFailScene();
			});
		}
	}

	public string GetPlatform(){
		// For example, WindowsPlayer with an architecture value X gives "WindowsPlayer_X". With no
		// architecture the result is just the platform name.
		return Application.platform + (ClientBuildData.BuildArchitecture.HasValue ? "_" + ClientBuildData.BuildArchitecture.Value : String.Empty);
	}

	public string GetApplicationPath(){
		// Returns the parent of the data folder; for example, ".../Game/Game_Data" gives
		// ".../Game". The crash report scans search this folder.
		var folderPath = new DirectoryInfo(Application.dataPath).Parent.ToString();
		return folderPath;
	}
	
	public void LoadClientBundle()
	{
		ShowLoadingScreen();
		StartCoroutine(LoadClientBundleCoroutine());
	}

	private IEnumerator LoadClientBundleCoroutine()
	{
		// Load the textManagerBundle ASAP but don't activate it.
		Bundle textManagerBundle = BundleLoader.LoadAsync(this, "Localization", int.MaxValue);
		// The first call starts the preload. The loop below polls the same call until it returns
		// true.
		textManagerBundle.PreloadAllFiles();
		// Load the scene with no higher priority bundles to download.
		Bundle sceneBundle = BundleLoader.LoadAsync(this, clientSceneName, int.MaxValue);
		// The scene load starts now but its activation is held back, so the scene cannot come up
		// before localized text is available.
		Bundle.SceneRequest sceneLoadOperation = sceneBundle.LoadSceneAsync(clientSceneName, false);
		sceneLoadOperation.AllowSceneActivation = false;
		while (!textManagerBundle.PreloadAllFiles())
		{
			yield return null;
		}
		TextManager.ProvideFullyPreloadedLanguageBundle(textManagerBundle, "English");
		gotText = true;
		// The bar may already exist if a download failed while the localization bundle was
		// loading.
		if (downloadFailureUi != null)
		{
			downloadFailureUi.gotText = true;
		}
		// The scene may activate only after TextManager has the English bundle.
		sceneLoadOperation.AllowSceneActivation = true;
		while (!sceneLoadOperation.IsDone)
		{
			yield return null;
		}
		// Runs once the scene has finished loading, releasing the scene bundle lazily.
		sceneBundle.UnloadLazy();
	}

	private void LoadPatcherScene()
	{
		// Loaded additively, so the scene holding this loader stays loaded alongside the patcher.
		Application.LoadLevelAdditive(patcherSceneName);
	}

	public string GetPatchingPlatform()
	{
		string platform = Application.platform.ToString();
		EBuildArchitecture? buildArchitecture = ClientBuildData.BuildArchitecture;
		// A missing architecture becomes PatchingUnsupported here, while GetPlatform drops the
		// suffix instead; for example, "WindowsPlayer_PatchingUnsupported".
		EBuildArchitecture architecture = buildArchitecture.HasValue ? buildArchitecture.Value : EBuildArchitecture.PatchingUnsupported;
		return platform + '_' + architecture;
	}

	public string GetWebCdnAddress()
	{
		return (clientParameters != null) ? clientParameters.webCdnAddress : string.Empty;
	}

	public string GetGameCdnAddress()
	{
		return (clientParameters != null) ? clientParameters.gameCdnAddress : string.Empty;
	}

	public string GetGameCdnUrlSigningPassPhrase()
	{
		return (clientParameters != null) ? clientParameters.gameCdnUrlSigningPassPhrase : string.Empty;
	}

	public int GetBuildRevision()
	{
		return ClientBuildData.BuildRevision;
	}

	private void LoadFailScene()
	{
		// This replaces the loaded scenes. The loader survives because of DontDestroyOnLoad, and
		// the loading screen is then destroyed.
		Application.LoadLevel(failSceneName);
		DestroyLoadingScreen();
	}

	/// <summary>
	/// Chooses the provider only by whether each string is null or whitespace; b is ignored when a
	/// is blank.
	/// </summary>
	public static UrlProvider GetBundleUrlBuilder(string a, string b)
	{
		if (!StringExtensions.IsNullOrWhiteSpace(a))
		{
			if (!StringExtensions.IsNullOrWhiteSpace(b))
			{
				return new SignedCdnUrlProvider(a, b);
			}
			return new CdnUrlProvider(a);
		}
		return new DirectUrlProvider();
	}

	private void OnScreenHasContent(bool screenHasContent)
	{
		// A false value leaves the loading screen in place.
		if (screenHasContent)
		{
			DestroyLoadingScreen();
		}
	}

	private void BuildAndUploadCrashReports()
	{
		this.BuildAndUploadGameCrashReports();
		this.BuildAndUploadPatcherCrashReports();
	}

	private void BuildAndUploadGameCrashReports()
	{
		// A game crash report is a subfolder of the application folder holding report.ini. The
		// "_Data" folder is skipped.
		string[] directories = Directory.GetDirectories(this.GetApplicationPath());
		foreach (string text in directories)
		{
			if (text.EndsWith("_Data"))
			{
				continue;
			}
			if (!this.IsGameCrashReport(text))
			{
				continue;
			}
			string text2;
			string uuid;
			try
			{
				text2 = this.ReadGameCrashReportToJson(text, out uuid);
			}
			catch (Exception ex)
			{
				Debug.Log("Error whilst reading crash report directory: " + ex.Message);
				// A report that cannot be read is logged and left in place, so it is tried again
				// on the next launch.
				continue;
			}
			if (uuid == null)
			{
				continue;
			}
			Debug.Log("Uploading crash report: " + text);
			// A per-iteration copy, so each upload callback captures its own folder.
			string dirToDisable = text;
			this.UploadCrashReport(uuid, text2, delegate(object sender, UploadDataCompletedEventArgs args)
			{
				var webException = args.Error as WebException;
				var response = webException != null ? webException.Response as HttpWebResponse : null;
				// Both success and an HTTP 409 Conflict count as done. Renaming report.ini to .bak
				// stops IsGameCrashReport from matching this folder again.
				if (args.Error == null || (response != null && response.StatusCode == HttpStatusCode.Conflict))
				{
					//move the crash report elsewhere so we don't submit it again
					this.DisableGameCrashReport(dirToDisable);
				}
			});
		}
	}

	private void BuildAndUploadPatcherCrashReports()
	{
		string[] files = Directory.GetFiles(this.GetApplicationPath(), "*.patch.log");
		if (files == null || files.Length == 0)
		{
			return;
		}
		int numUploaded = 0;
		foreach (string text in files)
		{
			// Counts only uploads that were started, and is checked before each file. An eleventh
			// upload can still start, and the loop returns at the twelfth. Files left over are
			// tried on a later launch.
			if (numUploaded > 10)
			{
				return;
			}
			string text2;
			string uuid;
			try
			{
				text2 = this.ReadPatcherCrashReportToJson(text, out uuid);
			}
			catch (Exception ex)
			{
				Debug.Log("Error whilst reading patcher crash report file '" + text + "': " + ex.Message);
				continue;
			}
			if (uuid == null)
			{
				continue;
			}
			Debug.Log("Uploading patcher crash report: " + text);
			string fileToDisable = text;
			this.UploadCrashReport(uuid, text2, delegate(object sender, UploadDataCompletedEventArgs args)
			{
				var webException = args.Error as WebException;
				var response = webException != null ? webException.Response as HttpWebResponse : null;
				if (args.Error == null || (response != null && response.StatusCode == HttpStatusCode.Conflict))
				{
					//rename the file to a .bak so we don't submit it again
					try
					{
						// A failed rename is ignored, and the log is then sent again on the next
						// launch.
						File.Move(fileToDisable, fileToDisable + ".bak");
					}
					catch (Exception)
					{
					}
				}
			});
			numUploaded++;
		}
	}

	private void UploadCrashReport(string uuid, string json, UploadDataCompletedEventHandler a)
	{
		using (WebClient cli = new WebClient())
		{
			cli.UploadDataCompleted += a;
			// Appends the uuid to the configured crash dump address, or to the built-in address
			// when none is configured.
			string url = ClientConfig.Instance.HasCrashDumpAddress ? ClientConfig.Instance.CrashDumpAddress : "http://www.portal.example/crashes/";
			// Sends the JSON as UTF-8 in a PUT request; the handler a receives the completion
			// result.
			cli.UploadDataAsync(new Uri(url + uuid), "PUT", Encoding.UTF8.GetBytes(json));
		}
	}

	private bool IsGameCrashReport(string dir)
	{
		// Builds the path with a Windows-style backslash separator.
		return File.Exists(dir + "\\report.ini");
	}

	private void DisableGameCrashReport(string dir)
	{
		File.Move(dir + "\\report.ini", dir + "\\report.ini.bak");
	}

	/// <summary>
	/// Reads the Time and Info keys from the [UnityCrashHandler] section of report.ini. It builds a
	/// JSON object from them, system information and three base64 attachments, and returns the uuid
	/// through the out parameter.
	/// </summary>
	private string ReadGameCrashReportToJson(string dir, out string uuid)
	{
		using (FileStream fs = new FileStream(dir + "\\report.ini", FileMode.Open, FileAccess.Read))
		{
			string timestamp = null;
			string unityInfo = null;
			StreamReader reader = new StreamReader(fs);
			while (reader.Peek() >= 0)
			{
				string line = reader.ReadLine();
				if (line.Trim().Equals("[UnityCrashHandler]"))
				{
					while (reader.Peek() >= 0)
					{
						line = reader.ReadLine();
						// A line starting with "[" begins the next section, so the key scan stops
						// there.
						if (line.StartsWith("[")) break;
						// Splits at the first '=' only, so "Info=a=b" gives key "Info" and value
						// "a=b". Lines without '=' are skipped.
						string[] kvp = line.Split("=".ToCharArray(), 2);
						if (kvp.Length != 2) continue;
						switch (kvp[0]) 
						{
							case "Time":
								timestamp = kvp[1];
								break;
							case "Info":
								unityInfo = kvp[1];
								break;
						}
					}
					break;
				}
			}
			// If no Time key was found, timestamp is null and the uuid begins with "_".
			uuid = timestamp + "_" + SystemInfo.deviceUniqueIdentifier;

			// Start writing the parsed output into Json format
				var json = $@"{{""unityInfo"":""{unityInfo}"",""deviceModel"":""{SystemInfo.deviceModel}"",""deviceName"":""{SystemInfo.deviceName}"",""processorType"":""{SystemInfo.processorType}"",""processorCount"":""{SystemInfo.processorCount}"",""operatingSystem"":""{SystemInfo.operatingSystem}"",""graphicsDeviceID"":""{SystemInfo.graphicsDeviceID}"",""graphicsDeviceName"":""{SystemInfo.graphicsDeviceName}"",""graphicsDeviceVersion"":""{SystemInfo.graphicsDeviceVersion}"",""graphicsShaderLevel"":""{SystemInfo.graphicsShaderLevel}"",""graphicsMemorySize"":""{SystemInfo.graphicsMemorySize}"",""time"":""{timestamp}"",""_attachments"":{{";
			// Read in the attachments and write them as base64
			string[] attachments = new string[] { "crash.dmp", "error.log", "output_log.txt" };
			// crash.dmp has no content type, so its entry holds only data.
			string[] contentTypes = new string[] { null, "text/plain", "text/plain" };
			bool isFirst = true;
			for (int i = 0; i < attachments.Length; i++)
			{
				var attachment = attachments[i];
				string data;
				string contentType;
				try
				{
					// A missing or unreadable attachment still gets an entry, with empty data and
					// no content_type.
					data = Convert.ToBase64String(File.ReadAllBytes(dir + "\\" + attachment));
					contentType = contentTypes[i];
				}
				catch (Exception)
				{
					//add in an empty string instead
					data = String.Empty;
					contentType = null;
				}
				// Puts ", " before every entry except the first.
				if (isFirst) { isFirst = false; }
				else { json += ", "; }
				json += "\"" + attachment + "\": {";
				if (contentType != null){
					json += "\"content_type\":\"" + contentType + "\",";
				}
				json += "\"data\":\"" + data + "\"}";
			}
			// Closes the _attachments object and then the outer object.
			json += @"}}";

			return json;
		}
	}

	private string ReadPatcherCrashReportToJson(string fileName, out string uuid)
	{
		// Derives a timestamp from the file name by removing ".patch.log" and every dot, then
		// turning a '-' at index 10 into '_'. For example, "01.23.45.67.89-AB.patch.log" gives
		// "0123456789_AB".
		var shortFileName = new StringBuilder(new FileInfo(fileName).Name);
		shortFileName.Length -= ".patch.log".Length;
		shortFileName.Replace(".", String.Empty);
		if (shortFileName.Length >= 11 && shortFileName[10] == '-')
			shortFileName[10] = '_';
		string timestamp = shortFileName.ToString();
		// The "patcher_" prefix keeps these ids apart from game crash report ids.
		uuid = "patcher_" + timestamp + "_" + SystemInfo.deviceUniqueIdentifier;

		// Start writing the parsed output into Json format
		var json = $@"{{""unityInfo"":""{Application.unityVersion}"",""deviceModel"":""{SystemInfo.deviceModel}"",""deviceName"":""{SystemInfo.deviceName}"",""processorType"":""{SystemInfo.processorType}"",""processorCount"":""{SystemInfo.processorCount}"",""operatingSystem"":""{SystemInfo.operatingSystem}"",""time"":""{
				timestamp
			}"",""_attachments"":{{";
		// Read in the attachments and write them as base64
		string contentType = "text/plain";
		string data;
		try
		{
			// The whole log is attached as base64 under "rawPatcherLog". An unreadable file gives
			// empty data and no content_type.
			data = Convert.ToBase64String(File.ReadAllBytes(fileName));
		}
		catch (Exception)
		{
			//add in an empty string instead
			contentType = null;
			data = String.Empty;
		}
		json += "\"rawPatcherLog\": {";
		if (contentType != null)
		{
			json += "\"content_type\":\"text/plain\",";
		}
		json += "\"data\":\"" + data + "\"}";
		json += @"}}";

		return json;
	}
// ============= code below is injected by TFU-Mod ============

	private void ShowDownloadFailureUi()
		{
			// When this hook returns true, no bar is created or shown.
			if (TFUMod.Hooks.DownloadFailureBar(this)) return;
			if (downloadFailureUi == null)
			{
				downloadFailureUi = base.gameObject.AddComponent<DownloadFailureUi>();
				// Copies whether localization is already available, because the coroutine sets the
				// bar's flag only if the bar exists when it runs.
				downloadFailureUi.gotText = gotText;
			}
			// The bar must be re-enabled because it disables itself once it is fully hidden.
			downloadFailureUi.enabled = true;
			downloadFailureUi.shouldShow = true;
		}

// ============ code above is injected by TFU-Mod =============

	private void HideDownloadFailureUi()
	{
		if (downloadFailureUi != null)
		{
			// Only clears the flag; the bar slides out and disables itself.
			downloadFailureUi.shouldShow = false;
		}
	}

	private void ShowLoadingScreen()
	{
		if (m_LoadingScreen != null && !m_LoadingScreen.activeSelf)
		{
			m_LoadingScreen.SetActive(true);
		}
	}

	private void DestroyLoadingScreen()
	{
		if (m_LoadingScreen != null)
		{
			// The field is nulled after DestroyImmediate, so later calls do nothing and
			// ShowLoadingScreen cannot reactivate it.
			UnityEngine.Object.DestroyImmediate(m_LoadingScreen);
			m_LoadingScreen = null;
		}
	}
}
