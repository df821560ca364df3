/*
 * Reads an optional config.xml from the application data folder into one shared ClientConfig,
 * created on first access to Instance. A missing or unreadable file gives a cached fallback object
 * instead of null, and every Has* property on it is false. The public fields hold the XML values;
 * ValidFileExists is excluded from the XML and is true for every instance except that fallback.
 */
using System;
using System.Text;
using System.Xml.Serialization;
using System.IO;
using UnityEngine;

public class ClientConfig
{
    public string LobbyHost;
    public string GameCdnAddress;
    public string GameCdnUrlSigningPassPhrase;
    public string CrashDumpAddress;
    public string WebCdnAddress;
    
    [XmlIgnore]
    public bool ValidFileExists { get; private set; }

    /// <summary>
    /// Requires both a config that came from a readable file and a value that is not null, empty or
    /// whitespace; the other Has* properties use the same rule.
    /// </summary>
    public bool HasLobbyHost
    {
        get { return ValidFileExists && !StringExtensions.IsNullOrWhiteSpace(LobbyHost); }
    }

    public bool HasGameCdnAddress
    {
        get { return ValidFileExists && !StringExtensions.IsNullOrWhiteSpace(GameCdnAddress); }
    }

    public bool HasGameCdnUrlSigningPassPhrase
    {
        get { return ValidFileExists && !StringExtensions.IsNullOrWhiteSpace(GameCdnUrlSigningPassPhrase); }
    }

    public bool HasCrashDumpAddress
    {
        get { return ValidFileExists && !StringExtensions.IsNullOrWhiteSpace(CrashDumpAddress); }
    }

    public bool HasWebCdnAddress
    {
        get { return ValidFileExists && !StringExtensions.IsNullOrWhiteSpace(WebCdnAddress); }
    }

    /// <summary>
    /// Instances created without an argument count as valid; only the cached fallback is built with
    /// false.
    /// </summary>
    private ClientConfig() : this(true) { }

    private ClientConfig(bool _validFileExists)
    {
        ValidFileExists = _validFileExists;
    }

    // The default "invalid" config is cached and reused.
    private static readonly ClientConfig InvalidConfig = new ClientConfig(false);
    
    // If we've at least attempted to load it once.
    private static bool loaded = false;
    private static ClientConfig instance = null;
    private static ClientConfig Load()
    {
        string configFileName = "config.xml";
        // Alternate separators are swapped for the platform separator so the whole path uses one
        // separator.
        string configPath = Path.Combine(
            Application.dataPath.Replace(
                Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar), configFileName);

        try
        {
            // A missing file is not treated as an error: the fallback is returned without logging
            // anything.
            if (!File.Exists(configPath)) { return InvalidConfig; }

            string xmlContents = File.ReadAllText(configPath);

            XmlSerializer deserializer = new XmlSerializer(typeof(ClientConfig));

            using (MemoryStream read = new MemoryStream(Encoding.UTF8.GetBytes(xmlContents ?? string.Empty)))
            {
                ClientConfig config = (ClientConfig)deserializer.Deserialize(read);
                Debug.Log("Loaded client config file: " + configPath);

                return config;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error loading client config file: " + configPath + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
            return InvalidConfig;
        }
    }

    public static ClientConfig Instance
    {
        get
        {
            // Load runs only on the first read; later reads return the same object even if the
            // file appears or changes afterwards.
            if (!loaded)
            {
                instance = Load();
                loaded = true;
            }
            return instance;
        }
    }
}
