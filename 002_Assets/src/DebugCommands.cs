/*
 * Keeps a registry of debug console commands keyed by the DbgCmd enum, each with a cheat flag,
 * help text, a handler and a reference count. Execute routes a typed line: text starting with "s "
 * is sent to the server with the prefix stripped, and anything else runs locally through
 * ExecuteCommand. ExecuteCommand parses the first word as a DbgCmd name, refuses cheat commands to
 * non-server, non-admin players, and turns an ArgumentException from a handler into the command's
 * help text. The static parsing helpers throw ArgumentException on bad input so that this
 * conversion applies to them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using uLink;
using UnityEngine;
using Object = UnityEngine.Object;
using Network = uLink.Network;
using NetworkView = uLink.NetworkView;
using NetworkPlayer = uLink.NetworkPlayer;
using RPCMode = uLink.RPCMode;

public class DebugCommands : UnityEngine.MonoBehaviour
{
    public const string ServerPrefix = "s ";
    private static DebugCommands instance;
    /// <summary>
    /// Set after the first lookup so GameObject.Find runs at most once, even when no console object
    /// exists.
    /// </summary>
    private static bool initialized;
    /// <summary>
    /// Entries survive until Unregister has been called as many times as Register.
    /// </summary>
    private readonly Dictionary<DbgCmd, Command> commands = new Dictionary<DbgCmd, Command>();
    /// <summary>
    /// Held with the "s " prefix already added; used only for name matching in
    /// GetCommandsContaining.
    /// </summary>
    private string[] serverCommands = new string[] {};

    private void DoExecute(string command, NetworkView networkView)
    {
        try
        {
            if (command.StartsWith(ServerPrefix))
            {
                // An empty connection list means there is no server to send the command to.
                if (Network.connections.Length == 0)
                {
                    throw new Exception("Server command failed because client is not connected to server");
                }
                // The prefix is stripped before sending, so "s profile on" reaches the server as
                // "profile on".
                NetworkViewExtensions.VRPC(networkView, "ExecuteServerDebugCommand", 0, RPCMode.Server, new object[] { command.Substring(ServerPrefix.Length) });
            }
            else
            {
                // Local commands run with this client's own player as the caller, which decides
                // the cheat check in ExecuteCommand.
                object value = ExecuteCommand(command, Network.player);
                if (value != null)
                {
                    DebugConsole.Log(value, DebugConsole.MessageType.OUTPUT);
                }
            }
        }
        catch (Exception e)
        {
            // Every failure, including unknown commands and access denied, is logged here instead
            // of reaching the caller.
            Debug.LogException(e);
        }
    }

    private static DebugCommands Instance
    {
        get
        {
            if (instance == null && !initialized)
            {
                GameObject go = GameObject.Find("/DebugConsole");
                if (go != null)
                {
                    instance = go.GetComponent<DebugCommands>();
                }
                initialized = true;
            }
            return instance;
        }
    }

    private void Start()
    {
        RegisterCommonCommands();
    }

    /// <summary>
    /// Does nothing when no DebugConsole object carries this component.
    /// </summary>
    public static void Register(DbgCmd cmd, bool cheat, string help, Func<string, NetworkPlayer, object> func)
    {
        if (Instance != null)
        {
            Instance.DoRegister(cmd, cheat, help, func);
        }
    }

    /// <summary>
    /// A second registration of the same command keeps the first cheat flag, help and handler and
    /// only raises RefCount; two Registers and one Unregister leave the command in place.
    /// </summary>
    private void DoRegister(DbgCmd cmd, bool cheat, string help, Func<string, NetworkPlayer, object> func)
    {
        Command c;
        if (!commands.TryGetValue(cmd, out c))
        {
            c = new Command { Cheat = cheat, Help = help, Func = func, RefCount = 1 };
            commands.Add(cmd, c);
        }
        else
        {
            c.RefCount++;
        }
    }

    public static void Unregister(DbgCmd cmd)
    {
        if (Instance != null)
        {
            Instance.DoUnregister(cmd);
        }
    }

    private void DoUnregister(DbgCmd cmd)
    {
        Command c;
        if (!commands.TryGetValue(cmd, out c))
        {
            throw new Exception(string.Format("Command {0} doesn't exist", cmd));
        }
        // The entry is removed only when the last registration is released.
        if (--c.RefCount == 0)
        {
            commands.Remove(cmd);
        }
    }

    public object ExecuteCommand(string command, NetworkPlayer player)
    {
        string cmdWord = command.Split(' ').First();
        DbgCmd cmd;
        try
        {
            // Enum.Parse is case-sensitive here, so "Help" fails while "help" parses.
            cmd = (DbgCmd)Enum.Parse(typeof(DbgCmd), cmdWord);
        }
        catch (ArgumentException)
        {
            throw new Exception(string.Format("'{0}' not found. Input 'help' for list of commands.", cmdWord));
        }
        try
        {
            // A name can parse as a DbgCmd without being registered; that case throws
            // KeyNotFoundException, handled below.
            if (commands[cmd].Cheat && !player.isServer && !DebugConsole.IsAdmin(player))
            {
                throw new Exception("Access denied");
            }
            return commands[cmd].Func(command, player);
        }
        catch (KeyNotFoundException)
        {
            throw new Exception(string.Format("Command {0} not found", cmdWord));
        }
        catch (ArgumentException e)
        {
            Debug.LogException(e);
            throw new Exception("Invalid input. " + commands[cmd].Help);
        }
    }

    public static void Execute(string command, NetworkView networkView)
    {
        Instance.DoExecute(command, networkView);
    }

    private void ReceiveExecutionResult(object result)
    {
        DebugConsole.Log(result, DebugConsole.MessageType.OUTPUT);
    }

    /// <summary>
    /// "off" is option 0 and "on" option 1, so "profile on" gives true, and "profile" or "profile
    /// maybe" throws ArgumentException.
    /// </summary>
    public static bool IsOn(string command)
    {
        return WhichOf(command, new [] { "off", "on" }) != 0;
    }

    /// <summary>
    /// The line must be exactly the command plus one word. Splitting on single spaces means
    /// "profile  on" gives three words, one of them empty, and throws.
    /// </summary>
    public static int WhichOf(string command, string[] options)
    {
        string[] words = command.Split(' ');
        if (words.Length != 2)
        {
            throw new ArgumentException();
        }

        int optionNum = -1;
        string optionWord = words[1];
        for (int i = 0; i < options.Length; i++)
        {
            if (optionWord == options[i])
            {
                optionNum = i;
                break;
            }
        }
        if (optionNum == -1)
        {
            throw new ArgumentException();
        }

        return optionNum;
    }

    /// <summary>
    /// Drops the command word: "help sys" gives ["sys"], and "help" gives an empty array.
    /// </summary>
    public static string[] GetArgs(string command)
    {
        return command.Split(' ').Skip(1).ToArray();
    }

    /// <summary>
    /// argNum 0 is the first word after the command: for "tp 1 2", argNum 1 returns "2" and argNum
    /// 2 throws because 3 &gt;= 3 words.
    /// </summary>
    public static string GetArg(string command, int argNum)
    {
        string[] words = command.Split(' ');
        if (argNum + 1 >= words.Length)
        {
            throw new ArgumentException();
        }
        return words[argNum + 1];
    }

    /// <summary>
    /// Returns everything that comes after the given argument number
    /// </summary>
    /// <param name="command">Command line string</param>
    /// <param name="argNum">Argument number starting at 0</param>
    /// <returns>All characters including space after the specified argument number</returns>
    public static string GetAfterArg(string command, int argNum)
    {
        command = command.Trim();
        argNum = argNum + 1;    //1 based so arg number 0 is the 1st arg, but because command is 0th we add 1.
        int startIndex = 0;
        try
        {
            // Each pass skips one word and the spaces after it. For "say hello big world" with
            // argNum 0, two passes leave startIndex at "big", giving "big world"; when nothing
            // follows the argument the index runs past the end and ArgumentException is thrown.
            for (int i = 0; i != argNum + 1; i++)
            {
                while (command[startIndex] != ' ')
                    startIndex++;
                while (command[startIndex] == ' ')
                    startIndex++;
            }
        }
        catch (IndexOutOfRangeException)
        {
            throw new ArgumentException();
        }
        return command.Substring(startIndex);
    }

    /// <summary>
    /// On failure output keeps whatever value the caller passed in.
    /// </summary>
    public static bool TryParseInt(string input, ref int output)
    {
        try
        {
            output = int.Parse(input);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }

    /// <summary>
    /// Returns a new array and leaves the input unchanged.
    /// </summary>
    public static string[] ToLowerCase(string[] values)
    {
        var lowVals = new string[values.Length];
        for (int i = 0; i < lowVals.Length; i++)
        {
            lowVals[i] = values[i].ToLower();
        }
        return lowVals;
    }

    private class Command
    {
        /// <summary>
        /// DoRegister always sets this, so the default only matters for entries made elsewhere.
        /// </summary>
        public bool Cheat = true;
        public string Help;
        public Func<string, NetworkPlayer, object> Func;
        public int RefCount;
    }

    public string[] ServerCommands
    {
        set
        {
            // Each incoming name gets the prefix, so "kick" is stored as "s kick".
            serverCommands = (from cmd in value select ServerPrefix + cmd).ToArray();
        }
    }

    public List<string> GetCommandsContaining(string sub, bool isAdmin)
    {
        // Cheat commands are listed only for admins; matching is a case-sensitive substring test
        // on the enum name.
        var reg = from cmd in commands where (cmd.Value.Cheat == false || isAdmin) where cmd.Key.ToString().Contains(sub) select cmd.Key.ToString();
        // An exact match is left out, so completion only offers longer names.
        var server = from cmd in serverCommands where cmd.Contains(sub) && cmd != sub select cmd;
        return reg.Concat(server).ToList();
    }

    private void RegisterCommonCommands()
    {
        DoRegister(DbgCmd.sys, true, null, CMDSystemInfo);

        // Help is not a cheat, so any player can list commands.
        DoRegister(DbgCmd.help, false, "Usage: 'help' to list all available commands or 'help <cmd>' to get help for <cmd>", CMDHelp);

        DoRegister(DbgCmd.friendly_collision, true, "Usage: 'friendly_collision on/off'",
            (cmd, p) =>
            {
                // With "on", collisions between players of the same faction layer are ignored for
                // both factions; with "off" they are restored.
                Physics.IgnoreLayerCollision(Layers.AutobotPlayersIndex, Layers.AutobotPlayersIndex, IsOn(cmd));
                Physics.IgnoreLayerCollision(Layers.DecepticonPlayersIndex, Layers.DecepticonPlayersIndex, IsOn(cmd));
                return null;
            });

        // The "[s]" in the usage means the same command can also run on the server through the
        // prefix.
        DoRegister(DbgCmd.profile, true, "Usage: [s] profile [on|off]", Profile);
    }

    private object CMDHelp(string command, NetworkPlayer player)
    {
        string[] args = GetArgs(command);
        switch (args.Length)
        {
            // Lists every registered command, including cheats, regardless of the caller.
            case 0:
                var sb = new StringBuilder();
                sb.AppendLine(":: Command List ::");
                foreach (var c in commands)
                {
                    sb.AppendLine(c.Key.ToString());
                }
                sb.AppendLine(" ");
                return sb.ToString();
            case 1:
                // sys is registered with null help, so "help sys" prints just "sys: ".
                return args[0] + ": " + commands[args[0].ToEnum<DbgCmd>()].Help;
            default:
                throw new ArgumentException();
        }
    }

    /// <summary>
    /// Builds a multi-line report of engine version, platform, screen, loaded level, quality level,
    /// storage paths and any cameras.
    /// </summary>
    private static object CMDSystemInfo(string command, NetworkPlayer player)
    {
        var info = new StringBuilder();
        info.AppendFormat("Unity Ver: {0}\n", Application.unityVersion);
        info.AppendFormat("Platform: {0} Language: {1}\n", Application.platform, Application.systemLanguage);
        info.AppendFormat("Screen:({0},{1}) DPI:{2} Target:{3}fps\n", Screen.width, Screen.height, Screen.dpi, Application.targetFrameRate);
        info.AppendFormat("Level: {0} ({1} of {2})\n", Application.loadedLevelName, Application.loadedLevel, Application.levelCount);
        info.AppendFormat("Quality: {0}\n", QualitySettings.names[QualitySettings.GetQualityLevel()]);

        info.AppendLine();
        info.AppendFormat("Data Path: {0}\n", Application.dataPath);
        info.AppendFormat("Cache Path: {0}\n", Application.temporaryCachePath);
        info.AppendFormat("Persistent Path: {0}\n", Application.persistentDataPath);

        info.AppendLine();
        WebCamDevice[] cams = WebCamTexture.devices;
        if (cams.Length > 0)
        {
            info.AppendLine("Cameras: ");
            foreach (WebCamDevice cam in cams)
            {
                info.AppendFormat(" {0} front:{1}\n", cam.name, cam.isFrontFacing);
            }
        }

        return info.ToString();
    }

    private static object Profile(string command, NetworkPlayer player)
    {
        if (!Profiler.supported)
        {
            return "Profiler is not supported in this mode!";
        }
        if (IsOn(command))
        {
            // The "profiler" folder sits in the parent of the data path, with separators
            // normalized to the platform's primary one.
            string folder = Path.Combine(Directory.GetParent(Application.dataPath).ToString().Replace(Path.AltDirectorySeparatorChar, Path.DirectorySeparatorChar), "profiler");
            if (!Directory.Exists(folder))
            {
                Directory.CreateDirectory(folder);
            }
            // A UTC timestamp with milliseconds gives each profiling run its own log file.
            Profiler.logFile = Path.Combine(folder, DateTime.UtcNow.ToString("yyyy-MM-dd-HH.mm.ss.fff") + ".log");
            Profiler.enableBinaryLog = true;
            Profiler.enabled = true;
            return "Profiling started: " + Profiler.logFile;
        }
        if (Profiler.enabled)
        {
            Profiler.enabled = false;
            // The path is captured before logFile is cleared so the reply can still report where
            // results went.
            String prof = Profiler.logFile;
            Profiler.logFile = string.Empty;
            return "Profiling stopped. Results saved to " + prof;
        }
        return "Profiler was not enabled - use '" + DbgCmd.profile + " on' to start profiling";
    }
}
