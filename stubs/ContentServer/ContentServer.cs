// Stand-in for the game's content and account server: a plain HTTP server on 127.0.0.1 that lets the client's
// loader, patcher and the mod's account, settings, update, crash-report and download-cache jobs run. It is not
// the real server. Usage: ContentServer <port> <folder>
//   <folder>/accounts.txt        accounts, one a line: email TAB password hash TAB name TAB flags (admin,banned)
//   <folder>/tfu/client_settings, <folder>/tfu/client/files.txt (+ the files it lists), <folder>/tfu/manifest,
//   <folder>/<version>/<name>.unity3d   served as they are (the tfu files answer empty where missing)
//   <folder>/crashes/             crash reports posted to /tfu/crash or put to /crashes/
//   <folder>/tfu_network_key.xml  the RSA key pair of the encrypted game connection (NetworkEncryption), made at
//                                 the first ask and kept private; /tfu/network_key.xml serves its public half
// Password reset codes are written to the server's output instead of e-mailed.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

public sealed class ContentServer : IDisposable
{
    public readonly string Folder;
    public readonly int Port;
    /// <summary>Every path asked for, in the order the requests came.</summary>
    public readonly List<string> Asked = new List<string>();
    readonly HttpListener listener = new HttpListener();
    readonly Dictionary<string, string> resetCodes = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
    readonly object gate = new object();

    public ContentServer(int port, string folder)
    {
        Port = port;
        Folder = Path.GetFullPath(folder);
        Directory.CreateDirectory(Folder);
        listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
    }

    public static int Main(string[] args)
    {
        if (args.Length < 2) { Console.Error.WriteLine("usage: ContentServer <port> <folder>"); return 2; }
        using (ContentServer server = new ContentServer(int.Parse(args[0]), args[1]))
        {
            server.Start();
            Console.WriteLine("content server stand-in on http://127.0.0.1:" + server.Port + "/ serving " + server.Folder);
            Thread.Sleep(Timeout.Infinite);
        }
        return 0;
    }

    public void Start()
    {
        listener.Start();
        new Thread(Serve) { IsBackground = true, Name = "ContentServer" }.Start();
    }

    public void Dispose()
    {
        try { listener.Close(); } catch (ObjectDisposedException) { }
    }

    void Serve()
    {
        while (listener.IsListening)
        {
            HttpListenerContext context;
            try { context = listener.GetContext(); }
            catch (HttpListenerException) { return; }
            catch (ObjectDisposedException) { return; }
            ThreadPool.QueueUserWorkItem(_ => Answer(context));
        }
    }

    void Answer(HttpListenerContext context)
    {
        HttpListenerResponse response = context.Response;
        try
        {
            string path = context.Request.Url.AbsolutePath;
            byte[] body = ReadAll(context.Request.InputStream);
            Console.WriteLine("[content server] " + context.Request.HttpMethod + " " + path);
            lock (Asked) Asked.Add(path);
            int status = 200;
            byte[] reply;
            if (path.StartsWith("/tfu/account/"))
                reply = Encoding.UTF8.GetBytes(Account(path.Substring("/tfu/account/".Length), Form(context.Request.ContentType, body)));
            else if (path == "/tfu/crash" || path.StartsWith("/crashes"))
                reply = Encoding.UTF8.GetBytes(StoreCrash(body, context.Request.ContentType));
            else if (path == "/tfu/network_key.xml")
                reply = Encoding.UTF8.GetBytes(NetworkPublicKey());
            else if (path.StartsWith("/update/") || path.Contains("/update/"))
            {
                status = 204;   // no update
                reply = new byte[0];
            }
            else
                reply = File(path, out status);
            response.StatusCode = status;
            if (status != 204) response.OutputStream.Write(reply, 0, reply.Length);
        }
        catch (Exception e)
        {
            Console.WriteLine("[content server] " + e);
            response.StatusCode = 500;
        }
        try { response.Close(); } catch (Exception) { }
    }

    byte[] File(string path, out int status)
    {
        string relative = Uri.UnescapeDataString(path).TrimStart('/');
        string full = Path.GetFullPath(Path.Combine(Folder, relative));
        status = 200;
        // the server's own files (accounts, key pair, crash reports) are never served
        bool own = full == AccountsFile || full == NetworkKeyFile || full.StartsWith(Path.Combine(Folder, "crashes"));
        if (full.StartsWith(Folder + Path.DirectorySeparatorChar) && System.IO.File.Exists(full) && !own)
            return System.IO.File.ReadAllBytes(full);
        if (relative.StartsWith("tfu/"))
            return new byte[0];   // the folder holds nothing for it: an empty answer
        status = 404;
        return new byte[0];
    }

    string StoreCrash(byte[] body, string contentType)
    {
        string folder = Path.Combine(Folder, "crashes");
        Directory.CreateDirectory(folder);
        string name = DateTime.UtcNow.ToString("yyyyMMdd_HHmmss_fff") + (contentType != null && contentType.Contains("json") ? ".json" : ".bin");
        System.IO.File.WriteAllBytes(Path.Combine(folder, name), body);
        return "result=ok\n";
    }

    // ---- the game connection's key ----

    string NetworkKeyFile { get { return Path.Combine(Folder, "tfu_network_key.xml"); } }

    string NetworkPublicKey()
    {
        lock (gate)
        {
            using (RSA rsa = RSA.Create(1024))
            {
                if (System.IO.File.Exists(NetworkKeyFile)) rsa.FromXmlString(System.IO.File.ReadAllText(NetworkKeyFile));
                else System.IO.File.WriteAllText(NetworkKeyFile, rsa.ToXmlString(true));
                return rsa.ToXmlString(false);
            }
        }
    }

    // ---- accounts ----

    sealed class AccountRecord
    {
        public string Email, Hash, Name, Flags;
        public bool Has(string flag) { return Flags.Split(',').Contains(flag); }
    }

    string AccountsFile { get { return Path.Combine(Folder, "accounts.txt"); } }

    Dictionary<string, AccountRecord> LoadAccounts()
    {
        Dictionary<string, AccountRecord> accounts = new Dictionary<string, AccountRecord>(StringComparer.OrdinalIgnoreCase);
        if (!System.IO.File.Exists(AccountsFile)) return accounts;
        foreach (string line in System.IO.File.ReadAllLines(AccountsFile))
        {
            string[] f = line.Split('\t');
            if (f.Length >= 3)
                accounts[f[0]] = new AccountRecord { Email = f[0], Hash = f[1], Name = f[2], Flags = f.Length > 3 ? f[3] : "" };
        }
        return accounts;
    }

    void SaveAccounts(Dictionary<string, AccountRecord> accounts)
    {
        System.IO.File.WriteAllLines(AccountsFile, accounts.Values.Select(a => a.Email + "\t" + a.Hash + "\t" + a.Name + "\t" + a.Flags));
    }

    static bool IsHash(string s)
    {
        return s != null && s.Length == 64 && s.All(c => (c >= '0' && c <= '9') || (c >= 'a' && c <= 'f'));
    }

    static string Reply(params string[] pairs)
    {
        StringBuilder sb = new StringBuilder();
        for (int i = 0; i + 1 < pairs.Length; i += 2) sb.Append(pairs[i]).Append('=').Append(pairs[i + 1]).Append('\n');
        return sb.ToString();
    }

    const string WrongLogin = "Wrong email address or password.";

    string Account(string action, Dictionary<string, string> form)
    {
        string email = Field(form, "email").Trim().ToLowerInvariant();
        string pass = Field(form, "pass");
        lock (gate)
        {
            Dictionary<string, AccountRecord> accounts = LoadAccounts();
            AccountRecord account;
            accounts.TryGetValue(email, out account);
            switch (action)
            {
                case "register":
                    if (email.IndexOf('@') <= 0) return Reply("result", "error", "message", "Please enter a valid email address.", "field", "email");
                    if (!IsHash(pass)) return Reply("result", "error", "message", "The password was not sent as a hash.", "field", "pass");
                    string name = Field(form, "name").Trim();
                    if (name.Length < 3) return Reply("result", "error", "message", "Your display name needs at least 3 characters.", "field", "name");
                    if (account != null) return Reply("result", "taken", "message", "An account with that email address already exists.", "field", "email");
                    accounts[email] = new AccountRecord { Email = email, Hash = pass, Name = name, Flags = "" };
                    SaveAccounts(accounts);
                    return Reply("result", "ok", "name", name);
                case "reset_info":
                    return Reply("email", "1");
                case "reset_request":
                    if (account == null) return Reply("result", "unknown", "message", "No account uses that email address.");
                    string code = RandomNumberGenerator.GetInt32(0, 1000000).ToString("D6");
                    resetCodes[email] = code;
                    Console.WriteLine("[content server] password reset code for " + email + ": " + code);
                    return Reply("result", "ok", "message", "A reset code has been sent to your email address.");
                case "reset_confirm":
                    string expected;
                    if (account == null || !resetCodes.TryGetValue(email, out expected) || expected != Field(form, "code").Trim())
                        return Reply("result", "wrong", "message", "That code is not right.");
                    if (!IsHash(Field(form, "new"))) return Reply("result", "error", "message", "The password was not sent as a hash.");
                    resetCodes.Remove(email);
                    account.Hash = Field(form, "new");
                    SaveAccounts(accounts);
                    return Reply("result", "ok", "message", "Your password has been changed.");
            }
            // the rest need the account's own password
            if (account == null || account.Hash != pass)
                return Reply("result", account == null ? "unknown" : "wrong", "required", "1", "message", WrongLogin);
            switch (action)
            {
                case "login":
                    if (account.Has("banned")) return Reply("result", "banned", "message", "This account is banned.");
                    return Reply("result", "ok", "admin", account.Has("admin") ? "1" : "0", "name", account.Name);
                case "change_password":
                    if (!IsHash(Field(form, "new"))) return Reply("result", "error", "message", "The password was not sent as a hash.");
                    account.Hash = Field(form, "new");
                    SaveAccounts(accounts);
                    return Reply("result", "ok", "message", "Your password has been changed.");
                case "change_name":
                    string newName = Field(form, "name").Trim();
                    if (newName.Length < 3) return Reply("result", "error", "message", "Your display name needs at least 3 characters.");
                    account.Name = newName;
                    SaveAccounts(accounts);
                    return Reply("result", "ok", "message", "Your display name has been changed.", "name", newName);
            }
        }
        return Reply("result", "error", "message", "Unknown request.");
    }

    static string Field(Dictionary<string, string> form, string key)
    {
        string v;
        return form.TryGetValue(key, out v) ? v : "";
    }

    // ---- forms: url-encoded, or multipart with text parts ----

    static Dictionary<string, string> Form(string contentType, byte[] body)
    {
        Dictionary<string, string> form = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        string text = Encoding.UTF8.GetString(body);
        int b = contentType == null ? -1 : contentType.IndexOf("boundary=", StringComparison.OrdinalIgnoreCase);
        if (b < 0)
        {
            foreach (string pair in text.Split('&'))
            {
                int eq = pair.IndexOf('=');
                if (eq > 0) form[Unescape(pair.Substring(0, eq))] = Unescape(pair.Substring(eq + 1));
            }
            return form;
        }
        string boundary = "--" + contentType.Substring(b + 9).Trim('"');
        foreach (string part in text.Split(new[] { boundary }, StringSplitOptions.None))
        {
            int headersEnd = part.IndexOf("\r\n\r\n", StringComparison.Ordinal);
            int nameAt = part.IndexOf("name=\"", StringComparison.Ordinal);
            if (headersEnd < 0 || nameAt < 0 || nameAt > headersEnd) continue;
            string name = part.Substring(nameAt + 6, part.IndexOf('"', nameAt + 6) - nameAt - 6);
            string value = part.Substring(headersEnd + 4);
            form[name] = value.EndsWith("\r\n") ? value.Substring(0, value.Length - 2) : value;
        }
        return form;
    }

    static string Unescape(string s)
    {
        return Uri.UnescapeDataString(s.Replace('+', ' '));
    }

    static byte[] ReadAll(Stream s)
    {
        using (MemoryStream m = new MemoryStream())
        {
            s.CopyTo(m);
            return m.ToArray();
        }
    }
}
