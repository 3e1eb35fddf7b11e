using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One game per test: the game server stand-in on a free port with a fresh copy of its shipped data,
/// an empty save folder holding the stand-in player's login, and the scene the start builds.
/// </summary>
public class Game : IDisposable
{
    public const string Login = "{\"player_id\":7,\"city_id\":101,\"city_name\":\"Valdoro\",\"city_x\":2,\"city_y\":2,\"family_id\":23,\"sabotagecount\":3}";
    static readonly string Shipped = Path.Combine(AppContext.BaseDirectory, "data");
    static readonly string Data = Path.Combine(Path.GetTempPath(), "game-tests-data-" + Environment.ProcessId);
    static readonly string Save = Path.Combine(Path.GetTempPath(), "game-tests-save-" + Environment.ProcessId);
    public static readonly string Server;

    static Game()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        Server = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        Directory.CreateDirectory(Data);
        GameServerHost.Start(Server, Data);
        Environment.SetEnvironmentVariable("SAVE_DIR", Save);
    }

    /// <summary>Builds the scene and runs frames until the start is done; change(data folder) may alter the stand-in's files first.</summary>
    public Game(string login = Login, Action<string> change = null)
    {
        Environment.SetEnvironmentVariable("GAME_SERVER", Server);
        foreach (var f in Directory.GetFiles(Shipped)) File.Copy(f, Path.Combine(Data, Path.GetFileName(f)), true);
        if (Directory.Exists(Save)) Directory.Delete(Save, true);
        Directory.CreateDirectory(Save);
        if (login != null) File.WriteAllText(Path.Combine(Save, "savedData.p4"), login);
        change?.Invoke(Data);
        Engine.Reset();
        GameServerHost.Received.Clear();
        MainScene.Build();
        Start.Idle();
    }

    /// <summary>A player's command, as the start takes it, then frames until no request is under way.</summary>
    public Game Run(string command)
    {
        Start.Command(command);
        Start.Idle();
        return this;
    }

    public static GameObject Obj(string name) => Engine.SceneObjects.Where(g => g.name == name).OrderBy(g => g.activeInHierarchy ? 0 : 1).FirstOrDefault();
    public static T Get<T>(string name) where T : Component => Obj(name).GetComponent<T>();
    public static string Text(string path) => Engine.SceneObjects.First(g => g.name == path.Split('/').Last() && (g.transform.parent ? g.transform.parent.name + "/" + g.name : g.name).EndsWith(path)).GetComponent<Text>().text;

    /// <summary>The JSON of the last request the stand-in received at that endpoint, or null.</summary>
    public static string Sent(string endpoint) => GameServerHost.Received.LastOrDefault(r => r.Endpoint == endpoint).Request;
    public static string SavedFile(string name) => File.ReadAllText(Path.Combine(Save, name));

    public void Dispose() => Engine.Reset();
}
