/*
 * Resumes a saved login at scene start and runs the first server calls in order. The login comes
 * from savedData.p4; then the instance and the player's in-game data are fetched as coroutines. A
 * player with no family goes to the family wizard, any other to login_ok, which shows money and
 * points and builds the map once. Every request goes through Post, which sends the object as JSON
 * in the form field "request", and through Answered, which decides whether its callback runs.
 * Results land in static fields that other panels read.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using BestHTTP.Forms;
using Newtonsoft.Json;

/// <summary>
/// The game's start: resumes the saved login, loads the player's in-game data and the map, and
/// holds the player's data and the configurations every panel reads.
/// </summary>
public class load_interface : Singleton<load_interface>
{
    /// <summary>
    /// Created empty, so a save that reads back as null leaves player_id at 0 and Start stops
    /// before any request.
    /// </summary>
    public static LoggedPlayer PlayerLogged = new LoggedPlayer();
    public static PlayerInGame PlayerInGameData = new PlayerInGame();
    public static Stores InventoryConfigurations;
    public static Defence_Config DefenceConfig;
    public static Defence_Config_Value DefenceConfigValue;
    public static Investiments_Config InvestimentsConfig;
    public static tax_value Tax_Scale;
    public static Item_Created_List ListItem = new Item_Created_List();

    public IstanceInfo istance = new IstanceInfo();
    public Text t_point;
    public Text t_number_inventory;
    public InMap mapData;

    void Start()
    {
        var json = simple.IORoot.findIO("savedData.p4").readString();
        if (json != null)
            PlayerLogged = JsonConvert.DeserializeObject<LoggedPlayer>(json);
        if (PlayerLogged.player_id == 0)
        {
            Debug.Log("Nobody is logged in (savedData.p4 holds no player).");
            return;
        }
        // Both requests run side by side. Only the in-game data decides the next step; the
        // instance result is just stored.
        StartCoroutine(GetIstance((status) => { }));
        StartCoroutine(GetPlayerInGame((status) =>
        {
            // These callbacks run only after a successful answer, always with 1. When a request
            // fails, nothing follows, so the game stays at this step.
            if (status != 0)
            {
                if (PlayerInGameData.PlayeringameInformations.family_id == 0)
                    Family.Instance().StartPhase();
                else
                    login_ok();
            }
        }));
    }

    /// <summary>
    /// Set only once the map is built, so later login_ok calls refresh money and points without
    /// rebuilding it. A failed map request leaves it false, so the next call tries again.
    /// </summary>
    bool mapCreated;

    /// <summary>
    /// After the family wizard saved a new family, reloads the player's in-game data first. Shows the
    /// player's money and points, then, the first time only, loads the map as Robot.update_world
    /// does and builds it; in a running game the built map stays.
    /// </summary>
    public void login_ok()
    {
        // If this reload fails, its callback never runs and ShowGame is not reached.
        if (PlayerInGameData.PlayeringameInformations.family_id != PlayerLogged.family_id)
            StartCoroutine(GetPlayerInGame((status) => ShowGame()));
        else
            ShowGame();
    }

    void ShowGame()
    {
        ShowPlayerMoney(PlayerInGameData.PlayeringameInformations.money);
        Missions.Instance().ShowPlayerReputation();
        // "n0" groups digits by the current culture; with comma grouping, 1234567 becomes
        // "1,234,567" and then "1.234.567".
        t_point.text = Singleton<DIC>.Instance.LMan.getString("t_description_rank_points") + " " + PlayerInGameData.PlayeringameInformations.family_reputation.ToString("n0").Replace(",", ".");
        if (mapCreated)
            return;
        StartCoroutine(GetMap((status) =>
        {
            if (status != 0)
            {
                mapCreated = true;
                GameController.Instance.MapCreate(mapData);
            }
        }));
    }

    public void SaveData(LoggedPlayer data)
    {
        // Start reads this same file back on the next launch and deserializes it as LoggedPlayer.
        simple.IORoot.findIO("savedData.p4").writeString(JsonConvert.SerializeObject(data));
    }

    public void GetPlayerMoney(int player_id)
    {
        StartCoroutine(GetPlayerInGame((status) =>
        {
            if (status != 0)
                ShowPlayerMoney(PlayerInGameData.PlayeringameInformations.money);
        }));
    }

    public void ShowPlayerMoney(int money)
    {
        Missions.Instance().ShowPlayerMoney(money);
    }

    /// <summary>
    /// Closes the panels a menu may have left open, so the next one does not open on top of them.
    /// </summary>
    public void CleanPanel()
    {
        Player.Instance.Close();
        Player.Instance.Close_Ransom();
        Player.Instance.close_profile();
        Player.Instance.close_age_panel();
        Player.Instance.Close_Fortress();
        Tutorial.Instance.close();
        Missions.Instance().close();
    }

    IEnumerator GetPlayerInGame(Action<int> callback)
    {
        var request = Post("/Get_PlayerInGame", new Get_PlayerInGame { player_id = PlayerLogged.player_id });
        // Yielding the sent request as a coroutine waits until it ends, whether it succeeded or
        // failed.
        yield return StartCoroutine(request);
        if (Answered(request))
        {
            // Replaces the whole static object, so references to the old one held elsewhere keep
            // the old data.
            PlayerInGameData = JsonConvert.DeserializeObject<PlayerInGame>(request.Response.DataAsText);
            callback(1);
        }
    }

    IEnumerator GetIstance(Action<int> callback)
    {
        // Instance 12 is the map the game plays on (Robot.GetRemoteData).
        var request = Post("/Get_Istance", new GetIstance { istance_id = 12 });
        yield return StartCoroutine(request);
        if (Answered(request))
        {
            istance = JsonConvert.DeserializeObject<IstanceInfo>(request.Response.DataAsText);
            callback(1);
        }
    }

    IEnumerator GetMap(Action<int> callback)
    {
        var request = Post("/InMapElement_2", new GetInMapObject { istance_id = 12 });
        yield return StartCoroutine(request);
        if (Answered(request))
        {
            mapData = JsonConvert.DeserializeObject<InMap>(request.Response.DataAsText);
            callback(1);
        }
    }

    HTTPRequest Post(string endpoint, object data)
    {
        HTTPRequest request = new HTTPRequest(new Uri(new Global().http_path_v2 + endpoint), HTTPMethods.Post);
        request.FormUsage = HTTPFormUsage.UrlEncoded;
        request.AddField("request", JsonConvert.SerializeObject(data));
        return request.Send();
    }

    bool Answered(HTTPRequest request)
    {
        // State is checked first, so Response is read here only for a finished request. Any other
        // state, a non-success status or an exception is logged and returns false.
        if (request.State == HTTPRequestStates.Finished && request.Response.IsSuccess)
            return true;
        Debug.LogWarning("Request " + request.State + (request.Response != null ? " " + request.Response.StatusCode + " " + request.Response.Message : "") + (request.Exception != null ? " " + request.Exception.Message : ""));
        return false;
    }
}
