/*
 * Runs the chat end to end against the Node.js chat server in stubs/ChatServer. The test picks a
 * free loopback port, starts server.js on it, points the game at it through the CHAT_SERVER
 * environment variable and feeds three chat lines through the server's standard input. It then
 * checks that a general line shows its text alone, a line of the player's family shows the bold
 * sender name, and a line of another family leaves its row empty.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

public class ChatTests
{
    [Fact]
    public void Chat_rows_show_general_and_own_family_lines_only()
    {
        // Binding port 0 lets the system choose a free port, which is read and then released for
        // the server to use.
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var address = "http://127.0.0.1:" + ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        // Goes five levels up from the test output folder to find stubs/ChatServer.
        var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
        var info = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(root, "stubs/ChatServer"), RedirectStandardInput = true, RedirectStandardOutput = true };
        info.Environment["CHAT_SERVER"] = address;
        using var server = Process.Start(info);
        try
        {
            Assert.Contains("chat server stand-in", server.StandardOutput.ReadLine());
            Environment.SetEnvironmentVariable("CHAT_SERVER", address);
            using var game = new Game();
            Assert.Contains("client connected", server.StandardOutput.ReadLine());
            server.StandardInput.WriteLine("{\"chan\":\"general\",\"row_id\":1,\"data\":\"10:00\",\"asset2\":\"\",\"msg\":\"Valdoro has a new owner\",\"player_name\":\"Anna\",\"iplayer\":\"e03\",\"ifamily\":\"f24\"}");
            server.StandardInput.WriteLine("{\"chan\":\"chan-family-23\",\"row_id\":2,\"data\":\"10:01\",\"asset2\":\"\",\"msg\":\"meet at the fortress\",\"player_name\":\"Tony\",\"iplayer\":\"e03\",\"ifamily\":\"f23\"}");
            server.StandardInput.WriteLine("{\"chan\":\"chan-family-24\",\"row_id\":3,\"data\":\"10:02\",\"asset2\":\"\",\"msg\":\"secret\",\"player_name\":\"Bo\",\"iplayer\":\"e03\",\"ifamily\":\"f24\"}");
            // Steps the engine by 0.02 s every 10 ms until the msg3 row exists, for at most ten
            // seconds.
            for (var clock = Stopwatch.StartNew(); Game.Obj("msg3") == null && clock.ElapsedMilliseconds < 10000; Thread.Sleep(10)) Engine.Frame(0.02f);
            Assert.Equal("Valdoro has a new owner", Game.Text("msg1/t_message"));
            Assert.Equal("<b>Tony</b>: meet at the fortress", Game.Text("msg2/t_message"));
            Assert.Equal("", Game.Text("msg3/t_message"));
        }
        finally
        {
            // Cleared so that games started later in this process do not pick up this server's
            // address.
            Environment.SetEnvironmentVariable("CHAT_SERVER", null);
            server.Kill();
        }
    }
}
