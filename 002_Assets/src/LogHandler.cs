/*
 * Routes Unity log messages to listeners and writes each one, tagged with time, frame and
 * severity, to two files. One file goes under a logs folder beside the game data, the other into
 * the temporary cache path. OnEnable claims Unity's log callback, builds the directory from "+name
 * value" command-line arguments, opens both files and subscribes SaveLog. HandleLogMessage lets
 * Hooks.LogMessage consume a message first, drops mecanim messages, then raises LogEvent.
 * Instances are reached through the object tagged Registry, and a duplicate instance removes
 * itself in Awake.
 */
using System;
using System.IO;
using System.Threading;
using Logging;
using TFUMod;
using UnityEngine;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

internal class LogHandler : MonoBehaviour
{
    private static LogHandler instance;
    private StreamWriter logFile;
    private StreamWriter logFileStandalone;
    public string[] DirectoryArgs;
    public string[] TimestampAppend;
    public string LogFileName;

    public bool Nest = true;

    private static LogHandler Instance
    {
        get
        {
            // Lazy lookup: until something assigns the instance, it takes the LogHandler component
            // from the object tagged Registry.
            if (instance == null)
            {
                GameObject logObj = GameObject.FindGameObjectWithTag("Registry");
                instance = logObj.GetComponent<LogHandler>();
            }
            return instance;
        }
    }

    private event Application.LogCallback LogEvent;

    public static Application.LogCallback RegisterLogCallback(
        Application.LogCallback callback)
    {
        Instance.LogEvent += callback;
        // The same callback is returned so a caller can keep it for a later UnregisterLogCallback.
        return callback;
    }

    public static void UnregisterLogCallback(Application.LogCallback callback)
    {
        // Uses the field rather than Instance, so unregistering never triggers the Registry
        // lookup.
        if (instance != null)
        {
            instance.LogEvent -= callback;
        }
    }

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            // Only this component is destroyed; its GameObject stays.
            DestroyImmediate(this, true);
            return;
        }
        instance = this;
    }

    public static string LogDir { get; private set; }

    private void SaveLog(
        string condition,
        string stackTrace,
        LogType type)
    {
        var formatLog = FormatLog(DateTime.Now, Time.frameCount, condition, stackTrace, type);
        if (logFile != null)
        {
            logFile.WriteLine(formatLog);
            // Each line is flushed at once so the file on disk stays current, at the cost of one
            // write per message.
            logFile.Flush();
        }
        if (logFileStandalone != null)
        {
            logFileStandalone.WriteLine(formatLog);
            logFileStandalone.Flush();
        }
    }

    private void OnEnable()
    {
        Logger.MainThread = Thread.CurrentThread;
        // Application.RegisterLogCallback keeps a single handler, which is why OnDisable clears it
        // by passing null.
        Application.RegisterLogCallback(HandleLogMessage);
        // The logs folder sits under the parent of Application.dataPath.
        LogDir = Path.Combine(new DirectoryInfo(Application.dataPath).Parent.ToString(), "logs");
        string subDirectory = string.Empty;
        if (DirectoryArgs != null)
        {
            foreach (string directoryArg in DirectoryArgs)
            {
                string value = FindCommandLineArgument(directoryArg);
                if (StringExtensions.IsNullOrWhiteSpace(value))
                {
                    continue;
                }
                // With Nest, each argument value becomes its own subfolder; otherwise the values
                // are joined with "-" into one folder name. Example: DirectoryArgs a and b with
                // "+a x +b y" give logs/x/y when nested and logs/-x-y otherwise.
                if (Nest)
                {
                    LogDir = Path.Combine(LogDir, StringExtensions.SanitiseFilename(value));
                }
                else
                {
                    subDirectory = subDirectory + "-" + StringExtensions.SanitiseFilename(value);
                }
            }
        }
        if (!Nest && !StringExtensions.IsNullOrWhiteSpace(subDirectory))
        {
            LogDir = Path.Combine(LogDir, subDirectory);
        }

        string timestamp = string.Empty;
        if (TimestampAppend != null)
        {
            foreach (string timestampName in TimestampAppend)
            {
                string value = FindCommandLineArgument(timestampName);
                // Only a missing value is skipped here; unlike the directory arguments, blank
                // values are still appended with their "-".
                if (value != null)
                {
                    timestamp = timestamp + "-" + StringExtensions.SanitiseFilename(value);
                }
            }
        }

        string now = DateTime.UtcNow.ToString("yyyy-MM-dd-HH.mm.ss.fff");
        // The timestamped run folder is added only when a timestamp argument was found. Otherwise
        // the files go straight into the directory.
        if (timestamp.Length > 0)
        {
            LogDir = Path.Combine(LogDir, now + timestamp);
        }
        string logFile;
        // A configured file name is used only outside the editor; otherwise the UTC start time
        // names the file. Because FileMode.Create truncates, a fixed name reuses one file per run.
        if (!StringExtensions.IsNullOrWhiteSpace(LogFileName) && !Application.isEditor ) {
            logFile = StringExtensions.SanitiseFilename(LogFileName);
        } else {
            logFile = now;
        }
        try
        {
            // Separators are normalised before the directory is created and the file path is
            // concatenated.
            LogDir = LogDir.Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar);
            if (!Directory.Exists(LogDir))
            {
                Directory.CreateDirectory(LogDir);
            }
            // FileShare.Read lets other processes read the log while it is open.
            this.logFile = new StreamWriter(new FileStream(LogDir + Path.DirectorySeparatorChar + logFile + ".log",
                FileMode.Create, FileAccess.Write, FileShare.Read));
        }
        catch (Exception e)
        {
            // A failed open leaves the writer null, which SaveLog checks, so logging continues to
            // the other file.
            this.logFile = null;
            Debug.LogError("Could not create log file: " +
                           LogDir +
                           Path.DirectorySeparatorChar +
                           logFile +
                           ".log" +
                           Environment.NewLine +
                           e.Message +
                           Environment.NewLine +
                           e.StackTrace);
        }
        try
        {
            logFileStandalone = new StreamWriter(
                new FileStream(
                    Application.temporaryCachePath + Path.DirectorySeparatorChar + logFile + ".log",
                    FileMode.Create, FileAccess.Write, FileShare.Read));
        }
        catch (Exception e)
        {
            logFileStandalone = null;
            Debug.LogError("Could not create log file: " +
                           Application.temporaryCachePath +
                           Path.DirectorySeparatorChar +
                           logFile +
                           ".log" +
                           Environment.NewLine +
                           e.Message +
                           Environment.NewLine +
                           e.StackTrace);
        }

        // Subscribed last, once both writers are open or null.
        RegisterLogCallback(SaveLog);
    }

    /// <summary>
    /// Finds an argument equal to "+" plus the name and returns the argument after it, or null if
    /// the name is absent or comes last. Example: for args "+mode test", "mode" returns "test".
    /// </summary>
    private static string FindCommandLineArgument(string argumentName)
    {
        string[] args = Environment.GetCommandLineArgs();
        for (int i = 0; i < args.Length;)
        {
            // i is advanced here, so after a match args[i] is already the following argument.
            string arg = args[i++];
            if (!arg.StartsWith("+"))
            {
                continue;
            }

            if (arg.Substring(1) == argumentName)
            {
                return i < args.Length ? args[i] : null;
            }
        }
        return null;
    }

    private void OnDisable()
    {
        // This also stops file writing, since SaveLog is only reached through HandleLogMessage.
        Application.RegisterLogCallback(null);
    }

    private void HandleLogMessage(
        string message,
        string stackTrace,
        LogType type)
    {
        // A true result from the hook consumes the message before any listener sees it.
        if (Hooks.LogMessage(this, message, stackTrace, type))
        {
            return;
        }
        if (LogEvent != null)
        {
            // Ignore stuff Unity spamancates.
            if (message.StartsWith("[mecanim]"))
            {
                return;
            }
            LogEvent(message, stackTrace, type);
        }
    }

    private static string LogTypeToString(LogType type)
    {
        // Assert is reported as "Unity ERROR". Any other unlisted LogType throws, and that
        // exception escapes FormatLog.
        switch (type)
        {
            case LogType.Error:
                return "ERROR";
            case LogType.Assert:
                return "Unity ERROR";
            case LogType.Warning:
                return "WARN";
            case LogType.Log:
                return "INFO";
            case LogType.Exception:
                return "EXCEPTION";
            default:
                throw new ArgumentOutOfRangeException("type");
        }
    }

    public static string FormatLog(
        DateTime time,
        int frame,
        string condition,
        string stackTrace,
        LogType type)
    {
        // If it came from a background thread, include that part of the stack.
        int backgroundMessagePos = condition.IndexOf("\n<background thread>\n");
        if (backgroundMessagePos != -1)
        {
            // The text after the background-thread marker replaces the passed trace. Every trace
            // is wrapped between a "¬" line and a "~" line.
            stackTrace = "¬\n" + condition.Substring(backgroundMessagePos + "\n<background thread>\n".Length) + "\n~";
            condition = condition.Substring(0, backgroundMessagePos);
        }
        else if (!string.IsNullOrEmpty(stackTrace))
        {
            // Strips leading frames from the logging calls themselves so the trace starts at the
            // caller.
            while (stackTrace.StartsWith("UnityEngine.Debug:Log") || stackTrace.StartsWith("Logging.Logger:"))
            {
                int nextLineStart = stackTrace.IndexOf('\n') + 1;
                stackTrace = stackTrace.Substring(nextLineStart);
            }

            // The last character of the trace is dropped before wrapping.
            stackTrace = "¬\n" + stackTrace.Substring(0, stackTrace.Length - 1) + "\n~";
        }

        // The message is followed directly by the trace, so "¬" ends the message line. With no
        // trace and no marker, nothing follows the message.
        return string.Format("{0:dd-MMM-yyyy HH:mm:ss.fff} ({1}) [{2}] {3}{4}",
            time,
            frame,
            LogTypeToString(type),
            condition,
            stackTrace);
    }

    private void Update()
    {
        // Runs queued Logger work once per frame on Unity's main thread.
        Logger.ProcessDeferredCalls();
    }
}
