/*
 * Fetches client parameters in a standalone build by asking the game access manager, using the
 * lobby host and game CDN address from ClientConfig. Fetch starts a coroutine that creates a
 * connector and starts its Connect call with callbacks; the success callback logs the parameters,
 * forwards them and destroys the connector. GetIndexVersionAndCrc reads the bundle index version
 * and CRC from an XML file beside the game data and falls back to zeros when it cannot.
 */
using System;
using System.Collections;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class StandaloneParameterFetcher : ClientParameterFetcher
{
    public override void Fetch(Action<ClientParameters> successCallback, Action<string> failureCallback)
    {
        StartCoroutine(GetClientParameters(successCallback, failureCallback));
    }

    private IEnumerator GetClientParameters(Action<ClientParameters> successCallback, Action<string> failureCallback)
    {
        GameAccessManagerConnector gameAccessManager = null;
        bool connectStarted = false;
        try
        {
            ClientConfig config = ClientConfig.Instance;
            const int bundleIndexVersion = 0;

            int bundleIndexVersion2;
            int bundleIndexCrc;
            GetIndexVersionAndCrc(out bundleIndexVersion2, out bundleIndexCrc);

            Logging.Logger.InfoConcat(GameLog.GAME, "Sending client parameter request to game access manager at: ", config.LobbyHost, ":", config.GameCdnAddress, ":", bundleIndexVersion);

            gameAccessManager = GameAccessManagerConnector.Create();
            gameAccessManager.Connect(
                config.LobbyHost, config.GameCdnAddress, bundleIndexVersion,
                (clientParameters) =>
                {
                    Debug.Log(clientParameters);

                    successCallback(clientParameters);

                    if (gameAccessManager != null)
                    {
                        Destroy(gameAccessManager);
                    }
                }, failureCallback);
            // Set only after Connect returns, so if Connect throws, the flag stays false and the
            // finally block destroys the connector.
            connectStarted = true;

            // Yields one frame; when the coroutine resumes and leaves the try, finally runs with
            // the flag set, so the connector survives for its callbacks.
            yield return null;
        }
        finally
        {
            // If there is an exception we always want to destroy it
            if (gameAccessManager != null && !connectStarted)
            {
                Destroy(gameAccessManager);
            }
        }
    }

    /// <summary>
    /// Returns true only when the file exists and deserializes; otherwise both outputs are 0 and
    /// the problem is logged.
    /// </summary>
    public static bool GetIndexVersionAndCrc(out int bundleIndexVersion, out int bundleIndexCrc)
    {
        string fileName = "_IndexVersion.xml";
        string filePath = Path.Combine(
            Application.dataPath.Replace(
                Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar), fileName);

        try
        {
            if (!File.Exists(filePath))
            {
                Debug.LogError("Unable to find index version file: " + filePath);
                // Out parameters must be assigned on every return path, hence the zeros here and
                // in the catch.
                bundleIndexVersion = bundleIndexCrc = 0;
                return false;
            }

            string xmlContents = File.ReadAllText(filePath);

            XmlSerializer deserializer = new XmlSerializer(typeof(BundleIndexVersionXml));

            using (MemoryStream read = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(xmlContents ?? string.Empty)))
            {
                BundleIndexVersionXml version = (BundleIndexVersionXml)deserializer.Deserialize(read);
                bundleIndexVersion = version.version;
                bundleIndexCrc = version.crc;

                Debug.Log("Loaded index version file: " + filePath + " version: " + bundleIndexVersion + " crc: " + bundleIndexCrc);
                return true;
            }
        }
        catch (Exception ex)
        {
            Debug.LogError("Error loading index version file: " + filePath + Environment.NewLine + ex.Message + Environment.NewLine + ex.StackTrace);
            bundleIndexVersion = bundleIndexCrc = 0;
            return false;
        }
    }
}
