// Stand-in for the game's server: POST /v2/<Endpoint> answers data/<Endpoint>.json, GET /data/<file> answers data/<file>; it computes nothing.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using System.Web;

public static class GameServerHost
{
    static HttpListener listener;
    static string dir, server;
    // What it received, in order: (endpoint, request JSON) for a POST, (file, null) for a GET.
    public static readonly ConcurrentQueue<(string Endpoint, string Request)> Received = new();

    public static void Main()
    {
        string prefix = Environment.GetEnvironmentVariable("GAME_SERVER");
        Start(string.IsNullOrEmpty(prefix) ? "http://127.0.0.1:5080" : prefix, Path.Combine(AppContext.BaseDirectory, "data"));
        Console.WriteLine("listening on " + server);
        while (Console.ReadLine() != null) { }
        Stop();
    }

    public static HttpListener Start(string prefix, string dataDir)
    {
        dir = dataDir;
        server = prefix.TrimEnd('/');
        listener = new HttpListener();
        listener.Prefixes.Add(server + "/");
        listener.Start();
        Task.Run(Loop);
        return listener;
    }

    public static void Stop() => listener?.Close();

    static async Task Loop()
    {
        var l = listener;
        while (l.IsListening)
        {
            HttpListenerContext c;
            try { c = await l.GetContextAsync(); } catch (Exception) { return; }
            Answer(c);
        }
    }

    static void Answer(HttpListenerContext c)
    {
        string path = Uri.UnescapeDataString(c.Request.Url.AbsolutePath), file = null;
        if (c.Request.HttpMethod == "POST" && path.StartsWith("/v2/"))
        {
            var form = HttpUtility.ParseQueryString(new StreamReader(c.Request.InputStream).ReadToEnd());
            string endpoint = path.Substring(4), json = form["request"] ?? form["content"];
            Received.Enqueue((endpoint, json));
            Console.WriteLine("POST " + endpoint + " " + json);
            file = endpoint + ".json";
        }
        else if (c.Request.HttpMethod == "GET" && path.StartsWith("/data/"))
        {
            file = path.Substring(6);
            Received.Enqueue((file, null));
            Console.WriteLine("GET " + file);
        }
        else Console.WriteLine(c.Request.HttpMethod + " " + path);
        file = file == null ? null : Path.Combine(dir, Path.GetFileName(file));
        if (file == null || !File.Exists(file)) c.Response.StatusCode = 404;
        else
        {
            byte[] data = File.ReadAllBytes(file);
            // A reply may name a file of this server (the city photos): {server} stands for its address; {now} for the UTC time (a battle under way).
            if (file.EndsWith(".json")) data = Encoding.UTF8.GetBytes(Encoding.UTF8.GetString(data).Replace("{server}", server).Replace("{now}", DateTime.UtcNow.ToString("s") + "Z"));
            c.Response.OutputStream.Write(data);
        }
        c.Response.Close();
    }
}
