// Test kit: a fresh game started the way a new process starts it, the log it prints, and a local
// file server standing in for the config and more-games server (stubs/server).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Reflection.Emit;
using System.Threading;
using UnityStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    public readonly Player P;
    public readonly string Data;
    readonly string lang;
    readonly bool noFill, skipVideo;
    readonly StringWriter log = new StringWriter();
    readonly TextWriter oldOut = Console.Out, oldErr = Console.Error;

    // data: an earlier game's folder, for a relaunch; null for a new install.
    public Game(string lang = "en", string server = null, bool noFill = false, string data = null, bool skipVideo = false)
    {
        this.lang = lang;
        this.noFill = noFill;
        this.skipVideo = skipVideo;
        Data = data ?? Directory.CreateTempSubdirectory("game").FullName;
        foreach (Type t in typeof(Main).Assembly.GetTypes())
        {
            if (t.ContainsGenericParameters)
            {
                continue;
            }
            foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
            {
                if (!f.IsLiteral && !f.IsInitOnly)
                {
                    f.SetValue(null, null);
                }
            }
            if (t.TypeInitializer != null)
            {
                // TypeInitializer.Invoke does not run an initializer twice; a direct call does.
                DynamicMethod cctor = new DynamicMethod("cctor", null, Type.EmptyTypes, typeof(Game).Module, true);
                ILGenerator il = cctor.GetILGenerator();
                il.Emit(OpCodes.Call, t.TypeInitializer);
                il.Emit(OpCodes.Ret);
                cctor.Invoke(null, null);
            }
        }
        // No server given: every request is refused at once.
        Engine.ServerOverride = "http://127.0.0.1:1";
        Console.SetOut(log);
        Console.SetError(log);
        P = new Player(Data, 1, lang, server, noFill, skipVideo);
    }

    // Everything printed so far (Debug.Log lines, command outputs, engine errors).
    public string Log
    {
        get { return log.ToString(); }
    }

    // Runs host commands; fails on an error answer; returns what they printed.
    public string Do(params string[] lines)
    {
        int from = log.GetStringBuilder().Length;
        foreach (string line in lines)
        {
            string r = P.Execute(line);
            Assert.False(r.StartsWith("error:"), line + " -> " + r);
            if (r.Length > 0)
            {
                log.WriteLine(r);
            }
        }
        return log.ToString().Substring(from);
    }

    public string Show()
    {
        return P.Show();
    }

    // The same install started again as a new process.
    public Game Relaunch(string server = null)
    {
        Dispose();
        return new Game(lang, server, noFill, Data, skipVideo);
    }

    public void Dispose()
    {
        Console.SetOut(oldOut);
        Console.SetError(oldErr);
    }
}

public static class Server
{
    static readonly string Root = Path.Combine(Player.RepoRoot(), "stubs", "server");
    static string stock;

    // stubs/server as it is.
    public static string Stock
    {
        get { return stock ?? (stock = Serve(Root)); }
    }

    // A copy of stubs/server with the text of the file whose path holds `part` edited.
    public static string With(string part, Func<string, string> edit)
    {
        string dir = Directory.CreateTempSubdirectory("server").FullName;
        foreach (string f in Directory.GetFiles(Root, "*", SearchOption.AllDirectories))
        {
            string to = Path.Combine(dir, Path.GetRelativePath(Root, f));
            Directory.CreateDirectory(Path.GetDirectoryName(to));
            File.Copy(f, to);
            if (to.Contains(part))
            {
                File.WriteAllText(to, edit(File.ReadAllText(f)));
            }
        }
        return Serve(dir);
    }

    static string Serve(string dir)
    {
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        HttpListener http = new HttpListener();
        http.Prefixes.Add(url + "/");
        http.Start();
        new Thread(() =>
        {
            while (true)
            {
                HttpListenerContext c = http.GetContext();
                string path = Path.Combine(dir, Uri.UnescapeDataString(c.Request.Url.AbsolutePath).TrimStart('/'));
                if (File.Exists(path))
                {
                    c.Response.OutputStream.Write(File.ReadAllBytes(path));
                }
                else
                {
                    c.Response.StatusCode = 404;
                }
                c.Response.Close();
            }
        }) { IsBackground = true }.Start();
        return url;
    }
}
