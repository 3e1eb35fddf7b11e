using System;

/// <summary>
/// Server addresses, from the GAME_SERVER setting (default http://127.0.0.1:5080).
/// </summary>
public class Global
{
    public string http_path_v2;
    public string http_path_data;

    public Global()
    {
        string server = Environment.GetEnvironmentVariable("GAME_SERVER");
        if (string.IsNullOrEmpty(server))
        {
            server = "http://127.0.0.1:5080";
        }
        server = server.TrimEnd('/');
        http_path_v2 = server + "/v2";
        http_path_data = server + "/data";
    }
}
