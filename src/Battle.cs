/*
 * Runs the attack-preparation panel for one target map object. It works out the defending strength
 * from local configuration, and it fetches the player's troops, inventory and travel route from
 * the server through BestHTTP coroutines. Each coroutine's callback fills its part of the shared
 * state when its reply arrives, and the replies can come back in any order. Whenever troop counts
 * or option toggles change, check_attack_Force rebuilds the attack value, cost and travel time,
 * and show_percentage turns them into labels and the start-button state. get_confirm and
 * confirm_yes then post the battle to the server and, on success, append a summary to a local
 * store and hand off to the Missions and Robot singletons.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using simple;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A MonoBehaviour whose public UI and controller fields are assigned in the scene; Open, Reset and
/// the callbacks dereference them with no null checks, so each reference has to be wired before the
/// panel is opened.
/// </summary>
public class Battle : MonoBehaviour
{
    /// <summary>
    /// Panel hidden by confirm_yes once the server has accepted the battle.
    /// </summary>
    public GameObject p_battle;

    /// <summary>
    /// Option flags n_opt1 to n_opt10 hold 0 or 1. check_option toggles them, check_attack_Force
    /// reads them to adjust cost, time, power and malus, and confirm_yes sends them as 0/1 fields.
    /// </summary>
    public int n_opt1;

    public int n_opt2;

    public int n_opt3;

    public int n_opt4;

    public int n_opt5;

    public int n_opt6;

    public int n_opt7;

    public int n_opt8;

    public int n_opt9;

    public int n_opt10;

    /// <summary>
    /// Enabled by show_percentage only when the victory percentage is above zero and the player can
    /// pay sum_cost.
    /// </summary>
    public Button b_start;

    public Text t_city_name;

    public Image i_city;

    public Text t_defence_description;

    public Text t_attack_description;

    public Text t_option_description;

    public Text t_cost_description;

    /// <summary>
    /// t_gold, t_silver and t_bronze show the three parts of the PlayerMoney that
    /// MoneyConverter.conversion builds from sum_cost, and turn red when the cost is more than the
    /// player's money.
    /// </summary>
    public Text t_gold;

    public Text t_silver;

    public Text t_bronze;

    public Text t_time_description;

    /// <summary>
    /// Travel time shown as HH:MM:SS, built from sum_time seconds after the family-rank division.
    /// </summary>
    public Text t_sum_time_value;

    public Text t_victory_percent;

    public Text t_victory_value;

    public Text t_lose_percent;

    public Text t_lose_value;

    public Text t_description_victory;

    public Image i_family;

    public Image i_player;

    public Text t_family;

    public Text t_player;

    /// <summary>
    /// Confirmation panel opened by get_confirm and closed by confirm_no or by a successful
    /// confirm_yes.
    /// </summary>
    public GameObject p_confirm;

    public Image i_face;

    public Text t_description_confirm;

    public Button btn_ok;

    public Button btn_no;

    /// <summary>
    /// Defending strength: the wall and moat of each matching config plus power times quantity for
    /// each defending profession row, set by ShowDefenceForce and used as the divisor in
    /// show_percentage.
    /// </summary>
    public decimal defenceForceValue;

    /// <summary>
    /// Attacking strength: power times entered quantity for the eight troop types plus the power of
    /// each selected option, rebuilt on every check_attack_Force.
    /// </summary>
    public decimal attackForceValue;

    /// <summary>
    /// Defence layout for the current target, refilled by ShowDefenceForce from the level config
    /// whose size equals the target's point.
    /// </summary>
    public Battle.list_force_defence defenceForce = new Battle.list_force_defence();

    /// <summary>
    /// Troop counts entered for the attack; only the *_center fields are filled from the input
    /// rows, while Reset zeroes all of them.
    /// </summary>
    public Battle.force_attack_row attackFoce = new Battle.force_attack_row();

    /// <summary>
    /// Holds the deserialized reply of GetDefenceInCity.
    /// </summary>
    public Npc_Reinforcement _reinforce = new Npc_Reinforcement();

    /// <summary>
    /// Player's troop list from GetForce_Player. It is replaced only when a reply with a non-null
    /// body arrives.
    /// </summary>
    public Npc_Force_player_List playerForce;

    public GameObject p_citybackground;

    public GameObject battleController;

    public int side_now;

    /// <summary>
    /// Target map object passed to Open. Its point, object_id, description, image and
    /// population_old feed the defence, rewards, travel time and the request.
    /// </summary>
    public InMapObject original_data;

    /// <summary>
    /// Route steps from GetMoviment_Step. Their travel_total values are summed into the base travel
    /// time and again into the stored battle duration.
    /// </summary>
    public Moviment_Step_List stepList;

    /// <summary>
    /// Cost in the player's money units: per-troop costs scaled by the multipliers of the selected
    /// options.
    /// </summary>
    public int sum_cost;

    public int original_sum_cost;

    /// <summary>
    /// Working travel time in seconds. show_percentage divides it in place by the family-rank
    /// factor, so check_attack_Force restores it from original_sum_time before each rebuild.
    /// </summary>
    public int sum_time;

    /// <summary>
    /// Base travel time in seconds (route steps plus 600 per target point), set once when the steps
    /// reply arrives and used as the starting point of every recalculation.
    /// </summary>
    public int original_sum_time;

    /// <summary>
    /// Sum of the malus values of every option from 2 to 10 that is not selected, added on top of
    /// the lose percentage.
    /// </summary>
    public decimal total_malus;

    /// <summary>
    /// Victory percentage rounded to two decimals and clamped to 0..100; sent as text in the battle
    /// request.
    /// </summary>
    public decimal victory_value;

    /// <summary>
    /// Lose percentage: 100 minus victory plus total_malus, so it can go above 100 when malus is
    /// present.
    /// </summary>
    public decimal lose_value;

    /// <summary>
    /// Cached instance returned by Instance().
    /// </summary>
    private static Battle battle;

    /// <summary>
    /// Controllers for the ten options. Reset and check_option set their look through mode(n, 0 or
    /// 1), and get_player_inventory calls Check on each once the inventory arrives.
    /// </summary>
    public Battle_Option_Controller option1;

    public Battle_Option_Controller option2;

    public Battle_Option_Controller option3;

    public Battle_Option_Controller option4;

    public Battle_Option_Controller option5;

    public Battle_Option_Controller option6;

    public Battle_Option_Controller option7;

    public Battle_Option_Controller option8;

    public Battle_Option_Controller option9;

    public Battle_Option_Controller option10;

    public ArmedForce_Controller c14;

    public ArmedForce_Controller c23;

    public ArmedForce_Controller c15;

    public ArmedForce_Controller c24;

    public ArmedForce_Controller c16;

    public ArmedForce_Controller c25;

    public ArmedForce_Controller c22;

    public ArmedForce_Controller c27;

    public ArmedForce_Controller s894;

    public ArmedForce_Controller s950;

    public ArmedForce_Controller s917;

    public ArmedForce_Controller s928;

    /// <summary>
    /// Inventory from Get_Inventory, passed to every option controller's Check.
    /// </summary>
    public List_Item_Stock listItem;

    /// <summary>
    /// Troop input rows for professions 14, 15, 16, 22, 23, 24, 25 and 27. get_player_force calls
    /// Init on the row whose id matches, and check_attack_Force reads each row's i_field text.
    /// </summary>
    public Battle_Controller p14;

    public Battle_Controller p15;

    public Battle_Controller p16;

    public Battle_Controller p22;

    public Battle_Controller p23;

    public Battle_Controller p24;

    public Battle_Controller p25;

    public Battle_Controller p27;

    /// <summary>
    /// Returns the cached Battle or, if none is cached, searches the scene for one. The bool cast
    /// uses Unity's object test, so a destroyed cached instance counts as missing and triggers a
    /// new search. If no active Battle exists, it logs an error and returns null.
    /// </summary>
    public static Battle Instance()
    {
        if ((bool)battle)
        {
            return battle;
        }
        battle = (UnityEngine.Object.FindObjectOfType(typeof(Battle)) as Battle);
        if (!battle)
        {
            Debug.LogError("There needs to be one active battle script on a GameObject in your scene.");
        }
        return battle;
    }

    /// <summary>
    /// Entry point for a target: it resets the state, fills the static labels, computes the defence
    /// at once and starts the asynchronous fetches, whose results land later through their
    /// callbacks.
    /// </summary>
    public void Open(InMapObject data)
    {
        // Reset runs before original_data is replaced, so no totals or option selections from the
        // previous target survive into this one.
        Reset();
        original_data = data;
        gameObject.SetActive(value: true);
        t_city_name.text = data.description;
        // Resources.Load takes paths without an extension, so ".png" is stripped from the image
        // name; for example "x.png" becomes "object/x".
        i_city.sprite = Resources.Load<Sprite>("object/" + data.image.Replace(".png", string.Empty));
        t_attack_description.text = Singleton<DIC>.Instance.LMan.getString("moviment_force");
        t_option_description.text = Singleton<DIC>.Instance.LMan.getString("moviment_option");
        t_cost_description.text = Singleton<DIC>.Instance.LMan.getString("moviment_cost");
        t_time_description.text = Singleton<DIC>.Instance.LMan.getString("moviment_time");
        // The callback here is empty: the reply is only stored in _reinforce and nothing on the
        // panel waits for it.
        StartCoroutine(GetDefenceInCity(delegate(int status)
        {
        }));
        StopCoroutine("GetDefenceInCity");
        // ShowDefenceForce needs only local configuration and original_data, so it can run before
        // any server reply arrives.
        ShowDefenceForce();
        get_player_force();
        get_player_inventory();
        // When the route arrives, the base time is each step's travel_total plus 600 seconds per
        // target point. For example, steps of 1200 and 1800 with point 3 give 3000 + 1800 = 4800
        // seconds, which is stored in both sum_time and original_sum_time.
        StartCoroutine(get_steps(delegate(int status)
        {
            // A status of 0 means the reply had no body, so the previous stepList is kept and the
            // times stay at the zero that Reset set.
            if (status != 0)
            {
                sum_time = 0;
                foreach (Moviment_Step item in stepList.Moviment_Step)
                {
                    sum_time += Convert.ToInt32(item.travel_total);
                }
                sum_time += data.point * 600;
                original_sum_time = sum_time;
            }
        }));
        StopCoroutine("get_steps");
    }

    /// <summary>
    /// Posts an Npc_Reinforcement query for the current player and target city and stores the reply
    /// in _reinforce. The callback runs only on a successful reply; every failure state only logs.
    /// </summary>
    private IEnumerator GetDefenceInCity(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        Npc_Reinforcement data = new Npc_Reinforcement();
        // Mode 0 with all troop and object counts at zero: the request carries only the player and
        // city ids.
        data.mode = 0;
        data.player_id = load_interface.PlayerLogged.player_id;
        data.city_id = original_data.object_id;
        data.p14 = 0;
        data.p15 = 0;
        data.p16 = 0;
        data.p22 = 0;
        data.p23 = 0;
        data.p24 = 0;
        data.p25 = 0;
        data.p27 = 0;
        data.o894 = 0;
        data.o950 = 0;
        data.o917 = 0;
        data.o928 = 0;
        data.family_point = 0;
        data.personal_point = 0;
        string serializedData = JsonConvert.SerializeObject(data);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/PutForce_Reinforcement"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serializedData);
        request.Send();
        // Suspends the coroutine until BestHTTP has finished the request, so request.State below
        // is final.
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    _reinforce = JsonConvert.DeserializeObject<Npc_Reinforcement>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText));
                }
                break;
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + ((request.Exception != null) ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Returns the panel to its empty state: zero totals and counts, "00:00:00" time, zero money
    /// labels and all ten options deselected, both as flags and visually.
    /// </summary>
    public void Reset()
    {
        t_sum_time_value.text = "00:00:00";
        t_gold.text = "0";
        t_silver.text = "0";
        t_bronze.text = "0";
        defenceForceValue = 0m;
        original_sum_cost = 0;
        original_sum_time = 0;
        sum_cost = 0;
        sum_time = 0;
        total_malus = 0m;
        attackForceValue = 0m;
        // The left and right fields are zeroed too, although check_attack_Force fills only the
        // center fields.
        attackFoce._14_center = 0;
        attackFoce._14_left = 0;
        attackFoce._14_right = 0;
        attackFoce._23_center = 0;
        attackFoce._23_left = 0;
        attackFoce._23_right = 0;
        attackFoce._15_center = 0;
        attackFoce._15_left = 0;
        attackFoce._15_right = 0;
        attackFoce._24_center = 0;
        attackFoce._24_left = 0;
        attackFoce._24_right = 0;
        attackFoce._16_center = 0;
        attackFoce._16_left = 0;
        attackFoce._16_right = 0;
        attackFoce._25_center = 0;
        attackFoce._25_left = 0;
        attackFoce._25_right = 0;
        attackFoce._22_center = 0;
        attackFoce._22_left = 0;
        attackFoce._22_right = 0;
        attackFoce._27_center = 0;
        attackFoce._27_left = 0;
        attackFoce._27_right = 0;
        n_opt1 = 0;
        n_opt2 = 0;
        n_opt3 = 0;
        n_opt4 = 0;
        n_opt5 = 0;
        n_opt6 = 0;
        n_opt7 = 0;
        n_opt8 = 0;
        n_opt9 = 0;
        n_opt10 = 0;
        // mode(n, 0) is the same call check_option uses for deselecting, so the controllers' look
        // matches the zeroed flags.
        option1.mode(1, 0);
        option2.mode(2, 0);
        option3.mode(3, 0);
        option4.mode(4, 0);
        option5.mode(5, 0);
        option6.mode(6, 0);
        option7.mode(7, 0);
        option8.mode(8, 0);
        option9.mode(9, 0);
        option10.mode(10, 0);
    }

    public void Close()
    {
        gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Builds the defence from the level config whose size matches the target's point, then sums
    /// power for the eight known professions. If no config matches, the list stays empty and
    /// defenceForceValue stays 0.
    /// </summary>
    public void ShowDefenceForce()
    {
        // Every field is reset first because a config might not match, and the list is cleared so
        // rows from an earlier target are not counted again.
        defenceForceValue = 0m;
        defenceForce.center = 0;
        defenceForce.center_percent = 0;
        defenceForce.left = 0;
        defenceForce.left_percent = 0;
        defenceForce.right = 0;
        defenceForce.right_percent = 0;
        // cityvalue holds the target point even when no config matches; a matching config later
        // overwrites it with the same size.
        defenceForce.cityvalue = original_data.point;
        defenceForce.list.Clear();
        foreach (Level_Config item in load_interface.DefenceConfig.level_config)
        {
            if (item.size != original_data.point)
            {
                continue;
            }
            defenceForce.center = item.center;
            defenceForce.center_percent = item.center_percent;
            defenceForce.left = item.left;
            defenceForce.left_percent = item.left_percent;
            defenceForce.right = item.right;
            defenceForce.right_percent = item.right_percent;
            defenceForce.cityvalue = item.size;
            // wall and moat are added once per matching config. If several configs share this
            // size, the side values come from the last one while rows and wall/moat values add up.
            defenceForceValue += defenceForce.wall + defenceForce.moat;
            foreach (Profession profession in item.professions)
            {
                Battle.force_defence_row force_defence_row = new Battle.force_defence_row();
                force_defence_row.profession_id = profession.id;
                // Quantity scales with the target's population: for example a profession qta of 2
                // with population_old 50 gives a row of 100.
                force_defence_row.qta = profession.qta * original_data.population_old;
                defenceForce.list.Add(force_defence_row);
            }
        }
        // Only rows with ids 14, 23, 15, 24, 16, 25, 22 or 27 add power; rows with any other id
        // are kept in the list but add nothing.
        foreach (Battle.force_defence_row row in defenceForce.list)
        {
            if (row.profession_id == 14)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 23)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 15)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 24)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 16)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 25)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 22)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
            if (row.profession_id == 27)
            {
                defenceForceValue += ForceTypeValue(row.profession_id, row.qta);
            }
        }
    }

    /// <summary>
    /// Power of qta units of one profession: the force entry's power times qta. The ids map in
    /// order 14, 23, 15, 24, 16, 25, 22, 27 to force[0] to force[7]. For example, with power 3 and
    /// qta 100 the result is 300. Any other id gives 0.
    /// </summary>
    public int ForceTypeValue(int profession_id, int qta)
    {
        int result = 0;
        switch (profession_id)
        {
            case 14:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[0].power);
                break;
            case 23:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[1].power);
                break;
            case 15:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[2].power);
                break;
            case 24:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[3].power);
                break;
            case 16:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[4].power);
                break;
            case 25:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[5].power);
                break;
            case 22:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[6].power);
                break;
            case 27:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[7].power);
                break;
        }
        return result * qta;
    }

    /// <summary>
    /// Same id-to-index mapping as ForceTypeValue, but it reads cost: for example a cost of 5 with
    /// qta 20 gives 100. An unknown id gives 0.
    /// </summary>
    public int ForceCostValue(int profession_id, int qta)
    {
        int result = 0;
        switch (profession_id)
        {
            case 14:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[0].cost);
                break;
            case 23:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[1].cost);
                break;
            case 15:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[2].cost);
                break;
            case 24:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[3].cost);
                break;
            case 16:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[4].cost);
                break;
            case 25:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[5].cost);
                break;
            case 22:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[6].cost);
                break;
            case 27:
                result = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[7].cost);
                break;
        }
        return result * qta;
    }

    /// <summary>
    /// Starts the troop fetch. When the list arrives, each item is routed by profession_id to its
    /// matching input row, and items with other ids are ignored.
    /// </summary>
    public void get_player_force()
    {
        StartCoroutine(get_player_force(delegate(int status)
        {
            // A status of 0 (empty body) leaves the rows untouched. If the list holds two items
            // with the same id, that row receives Init twice, the later item last.
            if (status != 0)
            {
                foreach (Npc_Force_Player item in playerForce.Force_player)
                {
                    if (item.profession_id == 14)
                    {
                        p14.Init(item);
                    }
                    if (item.profession_id == 15)
                    {
                        p15.Init(item);
                    }
                    if (item.profession_id == 16)
                    {
                        p16.Init(item);
                    }
                    if (item.profession_id == 22)
                    {
                        p22.Init(item);
                    }
                    if (item.profession_id == 23)
                    {
                        p23.Init(item);
                    }
                    if (item.profession_id == 24)
                    {
                        p24.Init(item);
                    }
                    if (item.profession_id == 25)
                    {
                        p25.Init(item);
                    }
                    if (item.profession_id == 27)
                    {
                        p27.Init(item);
                    }
                }
            }
        }));
        StopCoroutine("get_player_Force");
    }

    /// <summary>
    /// Posts the player id to GetForce_Player. The callback runs on any successful HTTP reply, with
    /// 1 only when a body was present and deserialized into playerForce; failure states only log.
    /// </summary>
    private IEnumerator get_player_force(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        Get_Force_player data = new Get_Force_player();
        data.player_id = load_interface.PlayerLogged.player_id;
        string serializedData = JsonConvert.SerializeObject(data);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetForce_Player"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serializedData);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    if (request.Response.DataAsText != null)
                    {
                        playerForce = JsonConvert.DeserializeObject<Npc_Force_player_List>(request.Response.DataAsText);
                        doned = 1;
                    }
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText));
                }
                break;
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + ((request.Exception != null) ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Starts the inventory fetch. When it succeeds, each option controller receives the inventory,
    /// its localized label, its option number and the target point, so it can decide its own
    /// availability.
    /// </summary>
    public void get_player_inventory()
    {
        StartCoroutine(get_inventoryItem(delegate(int status)
        {
            if (status != 0)
            {
                option1.Check(listItem, Singleton<DIC>.Instance.LMan.getString("moviment_hourse"), 1, original_data.point);
                option2.Check(listItem, Singleton<DIC>.Instance.LMan.getString("moviment_capture"), 2, original_data.point);
                option3.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_959"), 3, original_data.point);
                option4.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_958"), 4, original_data.point);
                option5.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_957"), 5, original_data.point);
                option6.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_894"), 6, original_data.point);
                option7.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_950"), 7, original_data.point);
                option8.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_939"), 8, original_data.point);
                option9.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_917"), 9, original_data.point);
                option10.Check(listItem, Singleton<DIC>.Instance.LMan.getString("obj_928"), 10, original_data.point);
            }
        }));
        StopCoroutine("get_inventoryItem");
    }

    /// <summary>
    /// Posts player and language ids to Get_Inventory and stores the reply in listItem. The
    /// callback runs only on a successful reply.
    /// </summary>
    private IEnumerator get_inventoryItem(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        Get_ListItem data = new Get_ListItem();
        data.player_id = load_interface.PlayerLogged.player_id;
        data.language_id = Singleton<DIC>.Instance.language_id;
        string serializedData = JsonConvert.SerializeObject(data);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_Inventory"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serializedData);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    listItem = JsonConvert.DeserializeObject<List_Item_Stock>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText));
                }
                break;
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + ((request.Exception != null) ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Recomputes attack value, cost and time from the input rows and option flags, then refreshes
    /// the display. It reads the shared fields only, so it can be called at any time after Open.
    /// </summary>
    public void check_attack_Force()
    {
        // show_percentage divides sum_time by the family-rank factor in place, so starting again
        // from original_sum_time keeps repeated recalculations from shrinking the time further on
        // each pass.
        sum_time = original_sum_time;
        sum_cost = 0;
        total_malus = 0m;
        t_sum_time_value.text = "00:00:00";
        t_gold.text = "0";
        t_silver.text = "0";
        t_bronze.text = "0";
        // Each field must hold integer text, since Convert.ToInt32 on text that is not a number
        // throws and stops the recalculation here.
        attackFoce._14_center = Convert.ToInt32(p14.i_field.text);
        attackFoce._23_center = Convert.ToInt32(p23.i_field.text);
        attackFoce._15_center = Convert.ToInt32(p15.i_field.text);
        attackFoce._24_center = Convert.ToInt32(p24.i_field.text);
        attackFoce._16_center = Convert.ToInt32(p16.i_field.text);
        attackFoce._25_center = Convert.ToInt32(p25.i_field.text);
        attackFoce._22_center = Convert.ToInt32(p22.i_field.text);
        attackFoce._27_center = Convert.ToInt32(p27.i_field.text);
        attackForceValue = 0m;
        attackForceValue += ForceTypeValue(14, attackFoce._14_center);
        attackForceValue += ForceTypeValue(23, attackFoce._23_center);
        attackForceValue += ForceTypeValue(15, attackFoce._15_center);
        attackForceValue += ForceTypeValue(24, attackFoce._24_center);
        attackForceValue += ForceTypeValue(16, attackFoce._16_center);
        attackForceValue += ForceTypeValue(25, attackFoce._25_center);
        attackForceValue += ForceTypeValue(22, attackFoce._22_center);
        attackForceValue += ForceTypeValue(27, attackFoce._27_center);
        sum_cost = 0;
        sum_cost += ForceCostValue(14, attackFoce._14_center);
        sum_cost += ForceCostValue(23, attackFoce._23_center);
        sum_cost += ForceCostValue(15, attackFoce._15_center);
        sum_cost += ForceCostValue(24, attackFoce._24_center);
        sum_cost += ForceCostValue(16, attackFoce._16_center);
        sum_cost += ForceCostValue(25, attackFoce._25_center);
        sum_cost += ForceCostValue(22, attackFoce._22_center);
        sum_cost += ForceCostValue(27, attackFoce._27_center);
        // Options 2 to 10 all work the same way. When selected, the cost is multiplied only if the
        // option's cost factor is positive, the time is always multiplied and the option's power
        // is added. When not selected, its malus is added instead.
        if (n_opt2 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[1].cost) > 0m)
            {
                // Each step rounds back to int, so multipliers chain in order. For example, cost
                // 1000 with factor 1.2 becomes 1200; a later factor of 0.5 gives 600. A factor of
                // 0 is skipped rather than zeroing the cost.
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[1].cost));
            }
            // Time has no positive-factor guard, so a time factor of 0 on a selected option brings
            // sum_time to 0. For example, 4800 with factor 0.5 gives 2400.
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[1].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[1].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[1].malus);
        }
        if (n_opt3 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[2].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[2].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[2].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[2].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[2].malus);
        }
        if (n_opt4 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[3].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[3].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[3].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[3].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[3].malus);
        }
        if (n_opt5 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[4].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[4].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[4].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[4].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[4].malus);
        }
        if (n_opt6 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[5].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[5].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[5].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[5].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[5].malus);
        }
        if (n_opt7 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[6].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[6].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[6].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[6].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[6].malus);
        }
        if (n_opt8 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[7].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[7].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[7].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[7].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[7].malus);
        }
        if (n_opt9 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[8].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[8].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[8].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[8].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[8].malus);
        }
        if (n_opt10 == 1)
        {
            if (Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[9].cost) > 0m)
            {
                sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[9].cost));
            }
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[9].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[9].power);
        }
        else
        {
            total_malus += Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[9].malus);
        }
        // Option 1 is applied last, after every other multiplier. It has no positive-cost guard
        // and adds no malus when unselected.
        if (n_opt1 == 1)
        {
            sum_cost = Convert.ToInt32(sum_cost * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[0].cost));
            sum_time = Convert.ToInt32(sum_time * Convert.ToDecimal(load_interface.DefenceConfigValue.type_objects.options.option[0].time));
            attackForceValue += Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[0].power);
        }
        show_percentage();
    }

    /// <summary>
    /// Turns the current totals into display values. The victory percentage is the attack/defence
    /// ratio scaled by 100/1.6 and clamped to 0..100. It also formats time and money and decides
    /// whether the start button can be used.
    /// </summary>
    public void show_percentage()
    {
        decimal force_ratio = attackForceValue / defenceForceValue;
        // For example, attack 800 against defence 1000 gives ratio 0.8, and 80 / 1.6 = 50%. Attack
        // 2000 gives 125, which is clamped to 100.
        decimal victory_percent = force_ratio * 100m / 1.6m;
        if (victory_percent > 100m)
        {
            victory_percent = 100m;
        }
        if (victory_percent < 0m)
        {
            victory_percent = 0m;
        }
        // Rounds to two decimals with midpoints away from zero; for example 33.335 becomes 33.34.
        victory_percent = decimal.Round(victory_percent, 2, MidpointRounding.AwayFromZero);
        if (victory_percent > 0m)
        {
            b_start.interactable = true;
        }
        else
        {
            b_start.interactable = false;
        }
        lose_value = 100m - victory_percent;
        if (lose_value > 100m)
        {
            lose_value = 100m;
        }
        // Malus is added after the clamp, so with victory 50 and malus 5 the lose value is 55, and
        // with victory 0 and malus 5 it is 105.
        lose_value = lose_value + total_malus;
        // Seconds are shown as hours, minutes and seconds; for example 4800 becomes "01:20:00".
        // This first write is replaced below once the rank factor is applied.
        t_sum_time_value.text = $"{sum_time / 3600:00}:{sum_time / 60 % 60:00}:{sum_time % 60:00}";
        PlayerMoney playerMoney = MoneyConverter.conversion(sum_cost);
        // "n0" adds group separators, which are then turned into dots; under a culture whose
        // separator is a comma, 12345 shows as "12.345".
        t_gold.text = playerMoney.gold.ToString("n0").Replace(",", ".");
        t_silver.text = playerMoney.silver.ToString();
        t_bronze.text = playerMoney.bronze.ToString();
        victory_value = victory_percent;
        // Family ranks 1, 2 and 3 divide the time by 20, 10 and 5 with integer division; any other
        // rank leaves it unchanged. For example, 4800 at rank 1 becomes 240, shown as "00:04:00".
        // This divided value is what confirm_yes sends as duration.
        switch (load_interface.PlayerInGameData.PlayeringameInformations.family_rank_id)
        {
            case 1:
                sum_time /= 20;
                break;
            case 2:
                sum_time /= 10;
                break;
            case 3:
                sum_time /= 5;
                break;
        }
        t_sum_time_value.text = $"{sum_time / 3600:00}:{sum_time / 60 % 60:00}:{sum_time % 60:00}";
        // Affordability decides last. If the cost is more than the player's money, the button is
        // disabled whatever the odds; otherwise it is enabled again only when the victory value is
        // above zero.
        if (sum_cost > load_interface.PlayerInGameData.PlayeringameInformations.money)
        {
            b_start.interactable = false;
            t_gold.color = Color.red;
            t_silver.color = Color.red;
            t_bronze.color = Color.red;
        }
        else
        {
            b_start.interactable = victory_value > 0m;
            t_gold.color = Color.white;
            t_silver.color = Color.white;
            t_bronze.color = Color.white;
        }
    }

    /// <summary>
    /// Flips the flag and look of the given option between 0 and 1 and then recomputes everything.
    /// A number outside 1..10 changes no flag but still triggers the recomputation.
    /// </summary>
    public void check_option(int option)
    {
        switch (option)
        {
            case 1:
                if (n_opt1 == 0)
                {
                    n_opt1 = 1;
                    option1.mode(1, 1);
                }
                else
                {
                    n_opt1 = 0;
                    option1.mode(1, 0);
                }
                break;
            case 2:
                if (n_opt2 == 0)
                {
                    n_opt2 = 1;
                    option2.mode(2, 1);
                }
                else
                {
                    n_opt2 = 0;
                    option2.mode(2, 0);
                }
                break;
            case 3:
                if (n_opt3 == 0)
                {
                    n_opt3 = 1;
                    option3.mode(3, 1);
                }
                else
                {
                    n_opt3 = 0;
                    option3.mode(3, 0);
                }
                break;
            case 4:
                if (n_opt4 == 0)
                {
                    n_opt4 = 1;
                    option4.mode(4, 1);
                }
                else
                {
                    n_opt4 = 0;
                    option4.mode(4, 0);
                }
                break;
            case 5:
                if (n_opt5 == 0)
                {
                    n_opt5 = 1;
                    option5.mode(5, 1);
                }
                else
                {
                    n_opt5 = 0;
                    option5.mode(5, 0);
                }
                break;
            case 6:
                if (n_opt6 == 0)
                {
                    n_opt6 = 1;
                    option6.mode(6, 1);
                }
                else
                {
                    n_opt6 = 0;
                    option6.mode(6, 0);
                }
                break;
            case 7:
                if (n_opt7 == 0)
                {
                    n_opt7 = 1;
                    option7.mode(7, 1);
                }
                else
                {
                    n_opt7 = 0;
                    option7.mode(7, 0);
                }
                break;
            case 8:
                if (n_opt8 == 0)
                {
                    n_opt8 = 1;
                    option8.mode(8, 1);
                }
                else
                {
                    n_opt8 = 0;
                    option8.mode(8, 0);
                }
                break;
            case 9:
                if (n_opt9 == 0)
                {
                    n_opt9 = 1;
                    option9.mode(9, 1);
                }
                else
                {
                    n_opt9 = 0;
                    option9.mode(9, 0);
                }
                break;
            case 10:
                if (n_opt10 == 0)
                {
                    n_opt10 = 1;
                    option10.mode(10, 1);
                }
                else
                {
                    n_opt10 = 0;
                    option10.mode(10, 0);
                }
                break;
        }
        check_attack_Force();
    }

    /// <summary>
    /// Posts the player's own city id and the target object id to GetMoviment_Step. The callback
    /// runs on any successful reply, with 1 only when a body was present and was deserialized into
    /// stepList.
    /// </summary>
    private IEnumerator get_steps(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        Get_Moviment_Step_List data = new Get_Moviment_Step_List();
        data.player_id = load_interface.PlayerLogged.player_id;
        data.object_id_player = load_interface.PlayerLogged.city_id;
        data.object_id_target = original_data.object_id;
        string serializedData = JsonConvert.SerializeObject(data);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetMoviment_Step"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serializedData);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    if (request.Response.DataAsText != null)
                    {
                        stepList = JsonConvert.DeserializeObject<Moviment_Step_List>(request.Response.DataAsText);
                        doned = 1;
                    }
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText));
                }
                break;
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + ((request.Exception != null) ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Opens the confirmation panel and shows the rewards: the player reward is twice the target
    /// point and the family reward equals it, so point 3 shows 6 and 3, the same values confirm_yes
    /// sends.
    /// </summary>
    public void get_confirm()
    {
        p_confirm.gameObject.SetActive(value: true);
        int running_battles = Robot.Instance().battleShortList.BattleShortList.FindAll((Battle_Short e) => e.stato == 0).Count;
        t_description_confirm.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_war_description");
        btn_ok.interactable = true;
        t_player.text = (original_data.point * 2).ToString();
        t_family.text = original_data.point.ToString();
        // The family emblem name is used as given, while the player emblem has ".png" removed so
        // that Resources.Load can find it.
        i_family.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
        i_player.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png", string.Empty));
        t_description_victory.text = Singleton<DIC>.Instance.LMan.getString("t_description_victory");
    }

    public void confirm_no()
    {
        p_confirm.gameObject.SetActive(value: false);
    }

    /// <summary>
    /// Builds the battle request from the current totals, flags and troop sliders, then posts it.
    /// Only after a successful reply does it record the battle locally, close both panels and
    /// notify Missions and Robot.
    /// </summary>
    public void confirm_yes()
    {
        Battle_System _request = new Battle_System();
        // A fresh GUID identifies the battle in the request, in the local summary and in the
        // Missions call.
        _request.battle_uid = Guid.NewGuid().ToString();
        _request.costo = sum_cost;
        // sum_time here is the rank-divided value left by the last show_percentage call.
        _request.duration = sum_time;
        _request.player_id = load_interface.PlayerLogged.player_id;
        _request.language_id = Singleton<DIC>.Instance.language_id;
        _request.city_id = original_data.object_id;
        _request.percentage_victory = victory_value.ToString();
        _request.percentage_lose = lose_value.ToString();
        // The int overload of UnityEngine.Random.Range excludes its upper bound, so the roll is a
        // whole number from 1 to 99.
        decimal dado = UnityEngine.Random.Range(1, 100);
        _request.dado = dado;
        _request.capture = ((n_opt2 == 1) ? 1 : 0);
        _request.obj_959 = ((n_opt3 == 1) ? 1 : 0);
        _request.obj_958 = ((n_opt4 == 1) ? 1 : 0);
        _request.obj_957 = ((n_opt5 == 1) ? 1 : 0);
        _request.obj_894 = ((n_opt6 == 1) ? 1 : 0);
        _request.obj_950 = ((n_opt7 == 1) ? 1 : 0);
        _request.obj_939 = ((n_opt8 == 1) ? 1 : 0);
        _request.obj_917 = ((n_opt9 == 1) ? 1 : 0);
        _request.obj_928 = ((n_opt10 == 1) ? 1 : 0);
        // Troop counts for the request come from the s_value sliders of the scene objects named
        // "npc_<id>", found by name, while check_attack_Force reads the i_field text of the p
        // rows. An object that cannot be found sends 0.
        if (GameObject.Find("npc_14") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_14").GetComponent<Battle_Controller>();
            _request.p_14 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_14 = 0;
        }
        if (GameObject.Find("npc_23") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_23").GetComponent<Battle_Controller>();
            _request.p_23 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_23 = 0;
        }
        if (GameObject.Find("npc_15") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_15").GetComponent<Battle_Controller>();
            _request.p_15 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_15 = 0;
        }
        if (GameObject.Find("npc_24") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_24").GetComponent<Battle_Controller>();
            _request.p_24 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_24 = 0;
        }
        if (GameObject.Find("npc_16") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_16").GetComponent<Battle_Controller>();
            _request.p_16 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_16 = 0;
        }
        if (GameObject.Find("npc_25") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_25").GetComponent<Battle_Controller>();
            _request.p_25 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_25 = 0;
        }
        if (GameObject.Find("npc_22") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_22").GetComponent<Battle_Controller>();
            _request.p_22 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_22 = 0;
        }
        if (GameObject.Find("npc_27") != null)
        {
            Battle_Controller npc_row = GameObject.Find("npc_27").GetComponent<Battle_Controller>();
            _request.p_27 = Convert.ToInt32(npc_row.s_value.value);
        }
        else
        {
            _request.p_27 = 0;
        }
        // Reward values follow the same rule as get_confirm: twice the point for the player and
        // the point itself for the family.
        _request.reward_player = original_data.point * 2;
        _request.reward_family = original_data.point;
        _request.city_size = original_data.point;
        StartCoroutine(send_battle(_request, delegate (int status)
        {
            // Runs only when send_battle reported a non-empty successful reply. On a failure state
            // no callback runs, and the panels stay open.
            if (status != 0 )
            {
                // The local store "battleData.p4" holds the serialized list of battle summaries.
                // If the store is not found, the method returns before closing the panels or
                // notifying Missions and Robot.
                simple.IOComponent iOComponent = IORoot.findIO("battleData.p4");
                if (iOComponent == null)
                {
                    return;
                }
                Battle_Short_List battle_Short_List = new Battle_Short_List();
                string text = iOComponent.readString();
                // A null read starts from an empty list, so the first battle creates the stored
                // list.
                if (text != null)
                {
                    battle_Short_List = JsonConvert.DeserializeObject<Battle_Short_List>(text);
                }
                DateTime now = DateTime.Now;
                Battle_Short battle_Short = new Battle_Short();
                battle_Short.battle_uid = _request.battle_uid;
                battle_Short.city_id = _request.city_id;
                battle_Short.city_image = i_city.sprite.name;
                battle_Short.city_name = original_data.description;
                battle_Short.percentage_victory = Convert.ToDecimal(_request.percentage_victory);
                battle_Short.percentage_lose = Convert.ToDecimal(_request.percentage_lose);
                battle_Short.reward_family = _request.reward_family;
                battle_Short.reward_player = _request.reward_player;
                battle_Short.dado = _request.dado;
                // stato 0 marks the entry as running; get_confirm counts entries with this state.
                battle_Short.stato = 0;
                // The stored duration starts from the rank-divided sum_time and adds every step's
                // travel_total again. For example, 240 plus steps of 1200 and 1800 gives 3240.
                battle_Short.duration = sum_time;
                battle_Short.date_start = now;
                battle_Short.movimentList = stepList;
                foreach (Moviment_Step moviment in stepList.Moviment_Step)
                {
                    battle_Short.duration += moviment.travel_total;
                }
                battle_Short_List.BattleShortList.Add(battle_Short);
                // The whole list, with the new entry added, is rewritten to the store, replacing
                // what was there.
                string value = JsonConvert.SerializeObject(battle_Short_List);
                iOComponent.writeString(value);
                p_confirm.SetActive(value: false);
                p_battle.SetActive(value: false);
                Missions.Instance().GetMovimentsSteps(_request.battle_uid, _request.city_id, "Battle");
                Robot.Instance().checkBattle();
            }
        }));
        StopCoroutine("send_battle");
    }

    /// <summary>
    /// Posts the serialized request to Battle_System. The reply body is not parsed; success means a
    /// successful status with non-null text, and the callback runs with 1 in that case or 0
    /// otherwise.
    /// </summary>
    private IEnumerator send_battle(Battle_System _request, Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        string serializedData = JsonConvert.SerializeObject(_request);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Battle_System"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serializedData);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    if (request.Response.DataAsText != null)
                    {
                        doned = 1;
                    }
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}", request.Response.StatusCode, request.Response.Message, request.Response.DataAsText));
                }
                break;
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + ((request.Exception != null) ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// One defending profession and its unit count, already scaled by the target's population.
    /// </summary>
    public class force_defence_row
    {
        public int profession_id;

        public int qta;
    }

    /// <summary>
    /// Defence layout copied from the matching level config: side values, city size, wall and moat,
    /// plus the profession rows built by ShowDefenceForce.
    /// </summary>
    public class list_force_defence
    {
        public int left;

        public int left_percent;

        public int center;

        public int center_percent;

        public int right;

        public int right_percent;

        public int cityvalue;

        public int wall;

        public int moat;

        public List<Battle.force_defence_row> list = new List<Battle.force_defence_row>();
    }

    /// <summary>
    /// Attack troop counts for each profession id, with center, left and right fields;
    /// check_attack_Force fills only the center fields.
    /// </summary>
    public class force_attack_row
    {
        public int _14_center;

        public int _14_left;

        public int _14_right;

        public int _23_center;

        public int _23_left;

        public int _23_right;

        public int _15_center;

        public int _15_left;

        public int _15_right;

        public int _24_center;

        public int _24_left;

        public int _24_right;

        public int _16_center;

        public int _16_left;

        public int _16_right;

        public int _25_center;

        public int _25_left;

        public int _25_right;

        public int _22_center;

        public int _22_left;

        public int _22_right;

        public int _27_center;

        public int _27_left;

        public int _27_right;
    }
}
