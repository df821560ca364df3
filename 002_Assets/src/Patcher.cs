/*
 * Checks the update server for a newer client and downloads the patcher program and the patch file
 * into the temporary cache folder. Both files are verified with an RSA signature over a SHA-1
 * hash; the patcher is then started and the game quits. CheckForPatch must run first, because it
 * stores the URL translator and platform that the download coroutines reuse. Each request is a
 * coroutine that polls a WWW object and reports progress and errors through the caller's callback.
 * DownloadPatcher hands on to DownloadPatch, which does the verification and then applies the
 * patch.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text.RegularExpressions;
using System.Xml.Serialization;
using UnityEngine;

using NullableInt = System.Nullable<int>;

using Process = System.Diagnostics.Process;

public partial class Patcher : MonoBehaviour
{
    /// <summary>
    /// Root of the patch-info query path built in GetPatchInfo.
    /// </summary>
    private const string UPDATE_PATH = "update";

    // see seiber-updater-server
    private const string MODULUS =
        "s9lwHlOSwADO0YxX7efh3uXj5Vq+ceeT5Xt+rKWm0yoyOqt3+KxOeBRYrLC8bxj3qo4TvYQ3tnaNnlAVf299S9ESgV/wQ/5GraaMcJgjYzyWiXl4RmlLKFxc7ZF3D8Vab37fRW7BHoSnocO47bhxgNVFwLsaeKfEfE9Af7eIRS8=";

    // see seiber-updater-server
    private const string EXPONENT = "AQAB";

    /// <summary>
    /// PROGRESS_NONE with no message is sent once the patch-info request finishes; PROGRESS_DONE
    /// accompanies both failure messages and the successful end of a download or check.
    /// </summary>
    public const float PROGRESS_NONE = 0f;
    public const float PROGRESS_DONE = 1f;

    /// <summary>
    /// Shared texts for log entries and callbacks, so the user mostly sees the same text that is
    /// logged; a bad PatchInfo is the exception, reported to the user with a generic corrupt-data
    /// message.
    /// </summary>
    private static class ErrorMessages {
        public const string Error = "Update server returned an error - ";
        public const string NoData = "Update server returned no data.";
        public const string NoStatusCode = "Update server did not return a status code.";
        public const string UnexpectedStatusCode = "Update server returned an unexpected status code: ";
        public const string NoContentType = "Update server did not return a content type.";

        private const string InvalidContentType = "Update server returned an invalid content type: \"{0}\" (expected: \"{1}\").";

        public static string GetInvalidContentTypeMessage(string received, string expected)
        {
            return string.Format(InvalidContentType, received, expected);
        }

        public const string NoPatchAction = "PatchInfo XML returned by the update server failed to specify an action.";
        public const string InvalidPatchInfoXml = "Unable to decode PatchInfo XML returned by the update server - ";
        public const string UnableToWritePatcherToDisk = "Unable to write patcher executable to disk - ";
        public const string PatcherFailedSigCheck = "Patcher executable failed the signature check.";
        public const string PatcherDeleted = "Patcher executable was removed from disk.";
        public const string UnableToWritePatchToDisk = "Unable to write patch data file to disk - ";
        public const string PatchFailedSigCheck = "Patch data file failed the signature check.";
        public const string PatchDeleted = "Patch data file was removed from disk.";
    }

    /// <summary>
    /// GetPatchInfo accepts only an exact text/xml content type; the downloads only require that
    /// some content type is present.
    /// </summary>
    private const string MimeTypeBinary = "application/octet-stream";
    private const string MimeTypeXmlText = "text/xml";

    /// <summary>
    /// Set by CheckForPatch and read by every download coroutine, so CheckForPatch must have run
    /// before DoPatch.
    /// </summary>
    private Func<string, string> urlTranslator;
    private string platform;
    /// <summary>
    /// Decoded once in Awake from the base64 constants, then imported into a new RSA provider on
    /// each Verify call.
    /// </summary>
    private byte[] modulus;
    private byte[] exponent;
    /// <summary>
    /// The parent of the data folder is passed to the patcher as the directory to update, and
    /// tuAppPath as the program to run at the end.
    /// </summary>
    private string tuAppDir;
    private string tuAppPath;

    // Logic

    private void Awake()
    {
        modulus = Convert.FromBase64String(MODULUS);
        exponent = Convert.FromBase64String(EXPONENT);
        tuAppDir = Directory.GetParent(DataPath).FullName;
        // GetCommandLineArgs()[0] is the program path as it was launched; Path.Combine returns it
        // unchanged when it is absolute, otherwise it is joined onto tuAppDir.
        tuAppPath = Path.Combine(tuAppDir, System.Environment.GetCommandLineArgs()[0]);
    }

    public void CheckForPatch(Func<string, string> _urlTranslator, string _platform, int currentVersion, Action<string, float, PatchInfo> progressCallback)
    {
        // All arguments are validated before any field changes, so a throwing call leaves the
        // previous translator and platform in place.
        if (_urlTranslator == null) { throw new ArgumentNullException("_urlTranslator"); }
        if (StringExtensions.IsNullOrWhiteSpace(_platform)) { throw new ArgumentNullException("_platform"); }
        if (currentVersion <= 0) { throw new ArgumentException("currentVersion <= 0"); }
        if (progressCallback == null) { throw new ArgumentNullException("progressCallback"); }

        urlTranslator = _urlTranslator;
        platform = _platform;

        StartCoroutine(GetPatchInfo(currentVersion, progressCallback));
    }

    private IEnumerator GetPatchInfo(int currentVersion, Action<string, float, PatchInfo> progressCallback)
    {
        // Example: version 42 on platform win gives update/42/platform/win, which urlTranslator
        // turns into the full address.
        string url = urlTranslator(UPDATE_PATH + "/" + currentVersion + "/platform/" + platform);

        using (var www = new WWW(url))
        {
            float progress;

            // Polls twice a second until the request is done or reports full progress, always
            // waiting at least once; the callback gets 0 each time, so callers receive a message
            // but no percentage.
            do {
                progress = www.progress;

                // large patches seems to require more time
                yield return new WaitForSeconds(0.5f);
                progressCallback("Checking for updates ...", 0, null);
            }
            while (!www.isDone && progress < 1);

            // get rid of the progress bar
            progressCallback(null, PROGRESS_NONE, null);

            // A transport error ends the check before the status code is read.
            if (!StringExtensions.IsNullOrWhiteSpace(www.error))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.Error + www.error);
                progressCallback(ErrorMessages.Error + www.error, PROGRESS_DONE, null);
                yield break;
            }

            NullableInt statusCode;
            if (!www.HasStatusCode(out statusCode))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoStatusCode);
                progressCallback(ErrorMessages.NoStatusCode, PROGRESS_DONE, null);
                yield break;
            }

            // 200 goes on to body parsing; 204 means no update and is reported as completion with
            // a null PatchInfo; any other code, 304 for example, is a failure.
            switch (statusCode.Value)
            {
                // valid
                case 200:
                    break;

                // no update
                case 204:
                    // action is null
                    progressCallback(null, PROGRESS_DONE, null);
                    yield break;

                // unexpected
                default:
                    Logging.Logger.Error(GameLog.GAME, ErrorMessages.UnexpectedStatusCode + statusCode.Value);
                    progressCallback(ErrorMessages.UnexpectedStatusCode + statusCode.Value, PROGRESS_DONE, null);
                    yield break;
            }

            // Checked after the status, so a 204 with no body never reaches this point and is not
            // reported as missing data.
            if (www.bytes == null || www.bytes.Length <= 0)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoData);
                progressCallback(ErrorMessages.NoData, PROGRESS_DONE, null);
                yield break;
            }

            string contentType;
            if (!www.HasContentType(out contentType))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoContentType);
                progressCallback(ErrorMessages.NoContentType, PROGRESS_DONE, null);
                yield break;
            }

            // An exact, case-sensitive comparison: a value carrying parameters, such as a charset,
            // does not match and is rejected.
            if (!MimeTypeXmlText.Equals(contentType))
            {
                string err = ErrorMessages.GetInvalidContentTypeMessage(contentType, MimeTypeXmlText);
                Logging.Logger.ErrorConcat(GameLog.GAME, err, " url: ", www.url);
                progressCallback(err, PROGRESS_DONE, null);
                yield break;
            }

            XmlSerializer deserializer = new XmlSerializer(typeof(PatchInfo));

            PatchInfo patchInfo = null;
            Exception exception = null;

            try
            {
                using (MemoryStream read = new MemoryStream(www.bytes))
                {
                    patchInfo = (PatchInfo)deserializer.Deserialize(read);
                }
            }
            catch (Exception ex)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.InvalidPatchInfoXml + ex.Message);
                exception = ex;
            }

            // Three failure cases share one message for the user; only parse errors and a missing
            // action are logged.
            if (exception != null)
            {
                progressCallback("Corrupt update client data.", PROGRESS_DONE, null);
            }
            else if (patchInfo == null)
            {
                progressCallback("Corrupt update client data.", PROGRESS_DONE, null);
            }
            else if (!patchInfo.Action.HasValue)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoPatchAction);
                progressCallback("Corrupt update client data.", PROGRESS_DONE, null);
            }
            else
            {
                // Only this branch delivers a PatchInfo; DoPatch needs that object to locate and
                // verify the files.
                progressCallback(null, PROGRESS_DONE, patchInfo);
            }
        }
    }

    // Patch

    public void DoPatch(PatchInfo patchInfo, Action<string, float> progressCallback)
    {
        // Always download the patcher unless it's signature is already verified. This way
        // updates to  the updater can take

        if (Verify(patchInfo.PatcherSig, PatcherPath))
            StartCoroutine(DownloadPatch(patchInfo, progressCallback));
        else
            StartCoroutine(DownloadPatcher(patchInfo, progressCallback));
    }

    /// <summary>
    /// Downloads the patcher over whatever file is in the cache, then always continues with
    /// DownloadPatch; the new patcher is verified only after the patch has also been downloaded.
    /// </summary>
    private IEnumerator DownloadPatcher(PatchInfo patchInfo, Action<string, float> progressCallback)
    {
        string patcherUri = urlTranslator(patchInfo.PatcherUri);

        // = Progress =
        using (WWW www = new WWW(patcherUri))
        {
            float progress;

            do {
                progress = www.progress;

                // large patches seems to require more time
                yield return new WaitForSeconds(0.5f);
                progressCallback("Checking for updates ...", 0);
            }
            while (!www.isDone && progress < 1);

            // = Status =
            if (!StringExtensions.IsNullOrWhiteSpace(www.error))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.Error + www.error);
                progressCallback(ErrorMessages.Error + www.error, PROGRESS_DONE);
                yield break;
            }

            // Here the body is checked before the status code, so an empty response is reported as
            // missing data whatever its status.
            if (www.bytes == null || www.bytes.Length <= 0)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoData);
                progressCallback(ErrorMessages.NoData, PROGRESS_DONE);
                yield break;
            }

            NullableInt statusCode;
            if (!www.HasStatusCode(out statusCode))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoStatusCode);
                progressCallback(ErrorMessages.NoStatusCode, PROGRESS_DONE);
                yield break;
            }

            if (statusCode.Value != 200)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.UnexpectedStatusCode + statusCode.Value);
                progressCallback(ErrorMessages.UnexpectedStatusCode + statusCode.Value, PROGRESS_DONE);
                yield break;
            }

            // content type could be text/xml if the server is in debug mode
            string contentType;
            // The value itself is not compared; a body that is not the expected program is caught
            // later by the signature check.
            if (!www.HasContentType(out contentType))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoContentType);
                progressCallback(ErrorMessages.NoContentType, PROGRESS_DONE);
                yield break;
            }

            // = Write to file =
            try
            {
                // The old file is deleted first; File.Delete does nothing when the file is absent,
                // while a delete or write that throws ends the step with an error.
                File.Delete(PatcherPath);
                File.WriteAllBytes(PatcherPath, www.bytes);
            }
            catch (Exception ex)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.UnableToWritePatcherToDisk + ex.Message);
                progressCallback(ErrorMessages.UnableToWritePatcherToDisk + ex.Message, PROGRESS_DONE);
                yield break;
            }
        }

        // 100% because we've checked the version
        progressCallback(null, PROGRESS_DONE);

        // = On to the next step =
        StartCoroutine(DownloadPatch(patchInfo, progressCallback));
    }

    /// <summary>
    /// Uses the same request, checks and file write as DownloadPatcher, but for the patch data; the
    /// patch is applied only if both the patcher and the patch match their signatures.
    /// </summary>
    private IEnumerator DownloadPatch(PatchInfo patchInfo, Action<string, float> progressCallback)
    {
        string patcherUri = urlTranslator(patchInfo.PatchUri);
        
        // = Progress =
        using (WWW www = new WWW(patcherUri))
        {
            float progress;

            do {
                progress = www.progress;
                
                // large patches seems to require more time
                yield return new WaitForSeconds(0.5f);
                progressCallback("Downloading updates ...", 0);
            }
            while (!www.isDone && progress < 1);

            // = Status =
            if (!StringExtensions.IsNullOrWhiteSpace(www.error))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.Error + www.error);
                progressCallback(ErrorMessages.Error + www.error, PROGRESS_DONE);
                yield break;
            }

            if (www.bytes == null || www.bytes.Length <= 0)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoData);
                progressCallback(ErrorMessages.NoData, PROGRESS_DONE);
                yield break;
            }

            NullableInt statusCode;
            if (!www.HasStatusCode(out statusCode))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoStatusCode);
                progressCallback(ErrorMessages.NoStatusCode, PROGRESS_DONE);
                yield break;
            }

            if (statusCode.Value != 200)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.UnexpectedStatusCode + statusCode.Value);
                progressCallback(ErrorMessages.UnexpectedStatusCode + statusCode.Value, PROGRESS_DONE);
                yield break;
            }

            // content type could be text/xml if the server is in debug mode
            string contentType;
            if (!www.HasContentType(out contentType))
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.NoContentType);
                progressCallback(ErrorMessages.NoContentType, PROGRESS_DONE);
                yield break;
            }

            // = Write to file =
            try
            {
                File.Delete(PatchPath);
                File.WriteAllBytes(PatchPath, www.bytes);
            }
            catch (Exception ex)
            {
                Logging.Logger.Error(GameLog.GAME, ErrorMessages.UnableToWritePatchToDisk + ex.Message);
                progressCallback(ErrorMessages.UnableToWritePatchToDisk + ex.Message, PROGRESS_DONE);
                yield break;
            }
        }

        // Downloading complete
        progressCallback(null, PROGRESS_DONE);

        // = On to the next step =

        if (Verify(patchInfo.PatcherSig, PatcherPath))
        {
            // Progress drops back to 0 while the signatures are checked; both checks run
            // synchronously within this frame.
            progressCallback("Checking update file integrity ...", 0);

            if (Verify(patchInfo.PatchSig, PatchPath))
                ApplyPatch(PatchPath);
            else
                progressCallback(ErrorMessages.PatchFailedSigCheck, PROGRESS_DONE);
        }
        else
        {
            progressCallback(ErrorMessages.PatcherFailedSigCheck, PROGRESS_DONE);
        }
    }

    /// <summary>
    /// Starts the patcher and quits. The argument string is runas followed by four quoted values in
    /// this order: patch file, directory to update, program to run at the end, and this process id.
    /// </summary>
    private void ApplyPatch(string patchPath)
    {
        int pid = Process.GetCurrentProcess().Id;
        string stringPid = pid.ToString();
        
        UnityEngine.Debug.Log(
    "Applying patch '" + patchPath + "'" + Environment.NewLine +
                "Using patcher: '" + PatcherPath + "'" + Environment.NewLine +
                "On directory: '" + tuAppDir + "'" + Environment.NewLine +
                "Application to run at end: '" + tuAppPath + "'" + Environment.NewLine +
                "This process id: '" + stringPid + "'");
                
        Process process = new Process {
            StartInfo = new System.Diagnostics.ProcessStartInfo {
                FileName = PatcherPath,
                Arguments = "runas" + " \"" + patchPath + "\" \"" + tuAppDir + "\" \"" + tuAppPath + "\" \"" + stringPid + "\"",
                CreateNoWindow = true,
                UseShellExecute = false
            }
        };

        // Quit follows Start without waiting for the patcher; if Start throws, Quit is not reached
        // and the game keeps running.
        process.Start();
        Application.Quit();
    }

    // Utils

    private bool Verify(string sigBase64, string filePath)
    {
        // Returns false instead of throwing for every problem: a blank signature or path, a
        // missing or empty file, malformed base64, or a signature that does not match.
        try
        {
            if (StringExtensions.IsNullOrWhiteSpace(sigBase64) || StringExtensions.IsNullOrWhiteSpace(filePath) || !File.Exists(filePath)) { return false; }

            long fileSize = 0;
            try {
                fileSize = new FileInfo(filePath).Length;
            } catch (Exception) {}
            // An empty file, or one whose size cannot be read, fails before any hashing.
            if (fileSize == 0) { return false; }

            using (FileStream stream = File.OpenRead(filePath))
            using (SHA1CryptoServiceProvider sha1 = new SHA1CryptoServiceProvider())
            using (RSACryptoServiceProvider rsa = new RSACryptoServiceProvider())
            {
                RSAParameters p = new RSAParameters();
                p.Modulus = modulus;
                p.Exponent = exponent;

                rsa.ImportParameters(p);

                // The signature must be PKCS#1 v1.5 over the SHA-1 hash of the whole file, made
                // with the private key that matches the built-in modulus and exponent.
                byte[] hash = sha1.ComputeHash(stream);
                
                return rsa.VerifyHash(hash, CryptoConfig.MapNameToOID("SHA1"), Convert.FromBase64String(sigBase64));
            }
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Fixed name in the temporary cache folder: each download overwrites the previous patcher, and
    /// DoPatch reuses an existing one only if it still verifies.
    /// </summary>
    private static string PatcherPath
    {
        get
        {
            return Path.Combine(TempCachePath, "patcher.exe");
        }
    }

    // The downloaded patch data, beside the patcher; each download replaces it.
    private static string PatchPath
    {
        get
        {
            return Path.Combine(TempCachePath, "update.patch");
        }
    }

    private static string TempCachePath
    {
        get {
            // Replaces alternate separators so paths handed to the patcher use the platform
            // separator.
            return Application.temporaryCachePath.Replace(
                Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }
    }

    private static string DataPath
    {
        get {
            return Application.dataPath.Replace(
                Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
        }
    }

    private void CleanUpOldPatches()
    {
        Regex pattern = new Regex(@"[0-9]+\.[0-9]+_[0-9]+\.patch");

        // Get every patch file that appears to have a valid name
        var paths = from path in Directory.GetFiles(TempCachePath, "*.patch")
                    where pattern.IsMatch(Path.GetFileName(path))
                    select path;

        if (paths == null || !paths.Any()) { return; }

        int i = 0;
        foreach (string path in paths)
        {
            if (i > 10) { return; }

            try {
                File.Delete(path);
            } catch (Exception) { }

            ++i;
        }
    }
}
