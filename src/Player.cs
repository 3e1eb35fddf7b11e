/*
 * Runs the player-facing panels of a Unity map screen: private messages and spy reports, inventory
 * and code redemption, the auction house, ransoms, era medals, player profiles and fortress
 * donations. Almost every panel follows one path: a public handler starts a coroutine, which posts
 * a JSON object with BestHTTP to an endpoint under Global.http_path_v2, deserializes the reply
 * with Newtonsoft.Json into a shared field, and then calls back so the panel can rebuild prefab
 * rows and set localized texts. A coroutine calls its callback only after a successful HTTP
 * response, so on any failure the panel keeps its old content and only a log entry is written.
 * Shared fields such as listItem, listAuction, _reinforce and _fortresslevel carry data from a
 * fetch to the code that draws it. Some flows chain calls: the auction view refreshes itself
 * through a repeating invoke, and fortress donations are drawn only after the level requirements
 * have arrived.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Newtonsoft.Json;

/// <summary>
/// Derives from Singleton&lt;Player&gt;, the same generic base through which this class reaches
/// load_interface and DIC as Singleton&lt;T&gt;.Instance. Every handler here is an instance method,
/// so UI events must target the Player component in the scene.
/// </summary>
public class Player : Singleton<Player>
{

    /// <summary>
    /// Unity serializes these public fields, so they can be set in the inspector. The handlers use
    /// them directly, so each one must refer to a scene object before the handler that uses it
    /// runs.
    /// </summary>
    [Header("Map")]
    public GameObject route_prefab;
    public Text t_content_title;
    public GameObject p_content;
    public GameObject p_route;
    public GameObject l_search;

    /// <summary>
    /// Show_Inventory hides this panel when it is open, and Close_Inventory hides it.
    /// </summary>
    [Header("Inventary")]
    public GameObject UI_inventory_panel;

    /// <summary>
    /// Fields for the message list, the compose form and the read panel. The three InputFields feed
    /// isend_message, check_message and reply_message.
    /// </summary>
    [Header("Messages")]
    public GameObject UI_message_panel;
    public Text t_message_description;
    public GameObject p_message;
    public GameObject p_message_details;
    public Text t_message_description_new;
    public Text t_message_description_cancel;
    public Text t_message_description_send;
    public Text place_t_message_description_destination;
    public Text place_t_message_description_subject;
    public Text place_t_message_description_text;
    public GameObject p_message_body;
    /// <summary>
    /// Open state of the compose panel p_message_body: 0 means closed and 1 means open.
    /// show_message_body flips it, while Show_Messages and cancel_message set it back to 0.
    /// </summary>
    public int i_message_body;
    public InputField f_message_destination;
    public InputField f_message_subject;
    public InputField f_message_text;
    public Button i_message_send;
    public Text t_from_d;
    public Text t_subject_d;
    public Text t_bodytext_d;
    public Text t_from;
    public Text t_subject;
    public Text t_bodytext;
    /// <summary>
    /// Read panel for ordinary messages. show_message opens it, and show_message_body,
    /// close_message and reply_message close it.
    /// </summary>
    public GameObject p_message_body_read;
    public Text t_message_description_reply;
    public Text t_message_description_close;
    public Button b_reply;
    public Button b_close;
    public Text T_message_description_delete;
    public Text t_message_select_all;
    public Button b_delete;

    [Header("General Map")]
    public GameObject map;
    /// <summary>
    /// Holds the last GoCheck_Industries reply. For the commercial spy report, show_message adds up
    /// its industry rows by object id and by family id.
    /// </summary>
    public Player_Industry playerIndustry;
    /// <summary>
    /// Auction category last opened with ShowTypeAuction. Show_Auction passes it back in, so a
    /// refresh reopens the same category. At its default of 0, none of the eight category
    /// highlights is switched on.
    /// </summary>
    public int original_type;

    [Header("Inventory")]
    public GameObject s_map;
    public InputField filter;
    public Text t_inventory_description;
    public Text t_money_description;
    public Text t_gold;
    public Text t_silver;
    public Text t_bronze;
    public GameObject p_inventory;
    public GameObject p_background_details;
    public Text t_description_consumable;
    public Text t_description_power;
    public Text t_description_store;
    public Text t_qta_consumable;
    public Text t_qta_power;
    public Text t_qta_store;

    [Header("Auction")]
    public GameObject p_details_auction;
    public Text t_auction_description;
    public Text t_money_auction_description;
    public Text t_gold_auction;
    public Text t_silver_auction;
    public Text t_bronze_auction;
    public GameObject p_auction_house;
    public GameObject p_background_auction;
    public Button b_farm;
    public Button b_forge;
    public Button b_tailors;
    public Button b_carpentry;
    public Button b_taverns;
    public Button b_ceramics;
    public Button b_alchemist;
    public Button b_armory;
    public Text t_newauction_description;
    public Text t_newauction_time;
    public GameObject inventory_item_prefab;
    public GameObject auction_prefab;
    public GameObject message_prefab;
    public GameObject acquired_prefab;
    public List_Commercial_Route list_saved;
    /// <summary>
    /// Inventory of the logged player, replaced by each get_listItem reply. Show_Inventory and
    /// Show_Inventory_data draw from it, and show_fortressdonation_resource reads it for the amount
    /// that can be donated.
    /// </summary>
    public List_Item_Stock listItem;
    /// <summary>
    /// Latest auction list. Show_Auction counts its entries per category, and ShowTypeAuction lists
    /// the entries of one category.
    /// </summary>
    public List_Auction listAuction;
    /// <summary>
    /// Latest message list from icheck_message, turned into rows by Show_Messages.
    /// </summary>
    public List_Messages listMessages;
    public List_Commercial listCommercial;
    public List_Commercial listCommercial_saved;
    /// <summary>
    /// Seconds left on the auction countdown. Update lowers it every frame while timerMax is above
    /// zero. Show_Auction sets both fields from the TimetoNew value in the reply.
    /// </summary>
    public float timer;
    /// <summary>
    /// Countdown length taken from the last auction reply. While it is 0 or less, Update does
    /// nothing, so the countdown only starts after an auction fetch has set it.
    /// </summary>
    public float timerMax;
    public Text t_tips;
    /// <summary>
    /// Redemption code typed by the player. redeem_object sends its text, and Object_Redeem clears
    /// it after a successful reply.
    /// </summary>
    public InputField t_code;

    [Header("Seek a message from player")]
    public GameObject contentPanel_Message;

    [Header("Armed Spy Message")]
    public GameObject p_message_spy_army;
    public Text t_message_spy_army_close;
    public Text t_from_spy_army;
    public Text t_from_name_spy_army;
    public Text t_subject_spy_army;
    public Text t_subject_name_spy_army;
    public Text t_description_property_spy_economic;
    public Text t_description_property_spy_economic_family;

    /// <summary>
    /// Select-all state of the message list. select_all_message flips it between 0 and 1 and passes
    /// it to every row. It starts at 0, so the first click passes 1.
    /// </summary>
    int select_all;

    //Spy Army Message
    public ArmedForce_Controller c14;
    public ArmedForce_Controller c23;
    public ArmedForce_Controller c15;
    public ArmedForce_Controller c24;
    public ArmedForce_Controller c16;
    public ArmedForce_Controller c25;
    public ArmedForce_Controller c22;
    public ArmedForce_Controller c27;
    /// <summary>
    /// ShowDefenceForce calls these four controllers on every call, each with its own object id,
    /// whatever profession rows exist. The eight c controllers above are called only when a row has
    /// their profession id.
    /// </summary>
    public ArmedForce_Controller s894;
    public ArmedForce_Controller s950;
    public ArmedForce_Controller s917;
    public ArmedForce_Controller s928;

    /// <summary>
    /// Icon and label pairs for the commercial spy report. Each i and t pair with the same number
    /// stands for one object id counted from playerIndustry. show_message hides the icon and resets
    /// the label, then shows the icon again only when the count is positive.
    /// </summary>
    public GameObject i59;
    public GameObject i874;
    public GameObject i875;
    public GameObject i876;
    public GameObject i877;
    public GameObject i878;
    public GameObject i1200;
    public GameObject i1201;
    public Text t59;
    public Text t874;
    public Text t875;
    public Text t876;
    public Text t877;
    public Text t878;
    public Text t1200;
    public Text t1201;
    /// <summary>
    /// The o and t pairs work the same way, but for family ids 23, 24, 29, 30 and 35 of the
    /// industry rows.
    /// </summary>
    public GameObject o23;
    public GameObject o24;
    public GameObject o29;
    public GameObject o30;
    public GameObject o35;
    public Text t23;
    public Text t24;
    public Text t29;
    public Text t30;
    public Text t35;

    //Spy Commercial Message
    public GameObject p_message_spy_commercial;
    public Text t_message_spy_commercial_close;
    public Text t_from_spy_commercial;
    public Text t_from_name_spy_commercial;
    public Text t_subject_spy_commercial;
    public Text t_subject_name_spy_commercial;

    //Ransom
    public GameObject UI_ransom;
    /// <summary>
    /// Latest ransom list for the player's family, drawn by Open_Ransom.
    /// </summary>
    public List_Ransom ransomList;
    public Text t_description_ransom;
    public GameObject ransom_prefab;
    /// <summary>
    /// Ransom chosen in Confirm_free_ransom. free_ransom sends its id, and after success
    /// Confirm_yes_free_ransom adds its reputation_personal to the family reputation.
    /// </summary>
    public Ransom _ransom;
    public GameObject p_confirm_ransom;
    public Text t_confirm_ransom_text;
    public Text t_help_ransom;

    //Age Info
    public GameObject ui_panel_age;
    public Text t_description_age_1;
    public Text t_description_age_2;
    public medals_controller meda_1all;
    public medals_controller meda_1gen;
    public medals_controller meda_2gen;
    public medals_controller meda_3gen;
    public medals_controller meda_1fig;
    public medals_controller meda_1eco;

    //Profile
    public GameObject ui_profile;
    public Image i_profile_player_emblem;
    public Image i_profile_player_family;
    public Text t_profile_player_name;
    /// <summary>
    /// Latest icheck_medals reply, which show_profile draws as the profile header and medal rows.
    /// </summary>
    public PlayerMedals _playerMedals;
    /// <summary>
    /// Player whose profile is requested. to_player_profile sets it before icheck_medals builds its
    /// request from it.
    /// </summary>
    public int i_profile_player_id;
    public GameObject medals_prefab;
    public Text nomedals;

    //Original From
    public int object_type_id = 20;
    /// <summary>
    /// City id of the fortress last opened with Fortress_Show. send_resource_ok uses it to redraw
    /// the same fortress after a donation.
    /// </summary>
    public int _original_city_id;

    //Fortress
    public GameObject UI_Fortress;
    public Image i_familyfortress;
    public Text t_descriptionfortress;
    public Text t_fortressdata;
    public Text t_description_resource;
    public Text t_fortresstips;
    public Text t_fortressmaterial;
    /// <summary>
    /// Defence layout computed by ShowDefenceForce. Each call resets it first, so it only holds the
    /// figures of the last city shown.
    /// </summary>
    public list_force_defence defenceForce = new list_force_defence();

    /// <summary>
    /// One profession in a defence layout: its id and its unit count. ShowDefenceForce has already
    /// multiplied the count by the city's population.
    /// </summary>
    [System.Serializable]
    public class force_defence_row
    {
        public int profession_id;
        public int qta;
    }

    /// <summary>
    /// Defence layout of one city, copied from the matching level config. It holds unit counts and
    /// percentages for the left, center and right, the city size in cityvalue, and one row per
    /// profession.
    /// </summary>
    [System.Serializable]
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
        public List<force_defence_row> list = new List<force_defence_row>();
    }

    /// <summary>
    /// Reinforcement counts of the spied city, replaced by GetDefenceInCity. ShowDefenceForce
    /// passes its p and o fields to the controllers.
    /// </summary>
    public Npc_Reinforcement _reinforce = new Npc_Reinforcement();
    /// <summary>
    /// Reply of the last code redemption, as stored by redeem_object.
    /// </summary>
    public Result ResultRedeem = new Result();
    /// <summary>
    /// Per-object quantities needed for each fortress level, filled by get_fotresslevel.
    /// Fortress_Show reads the next level's column for each of the sixteen objects.
    /// </summary>
    public FortressLevelList _fortresslevel = new FortressLevelList();
    /// <summary>
    /// Quantities already donated per object, filled by get_fotressdonation and passed to
    /// show_doned.
    /// </summary>
    public FortressDonationList _fortressdonations = new FortressDonationList();
    /// <summary>
    /// The donation being sent. send_resource_ok fills it and Send_Donation serializes it as it is,
    /// so its fields must be set before that coroutine starts.
    /// </summary>
    public Put_FortressDonation item_donation = new Put_FortressDonation();

    /// <summary>
    /// Sixteen LevelObject fields, each numbered after the object id that Fortress_Show looks up
    /// for it. Fortress_Show calls show on each one, then show_doned.
    /// </summary>
    public LevelObject fo_888;
    public LevelObject fo_960;
    public LevelObject fo_961;
    public LevelObject fo_962;
    public LevelObject fo_969;
    public LevelObject fo_970;
    public LevelObject fo_971;
    public LevelObject fo_973;
    public LevelObject fo_977;
    public LevelObject fo_978;
    public LevelObject fo_979;
    public LevelObject fo_1021;
    public LevelObject fo_1050;
    public LevelObject fo_1051;
    public LevelObject fo_1052;
    public LevelObject fo_1053;
    public GameObject grp_resource;
    public Image i_resource;
    /// <summary>
    /// Object id of the material picked in show_fortressdonation_resource. send_resource_ok copies
    /// it into item_donation.
    /// </summary>
    public int object_id_resource;
    public Text t_stock_resoruce;
    public Text t_description_single_resource;
    /// <summary>
    /// Amount slider for a donation. Its maximum is the player's stock of the picked object, and
    /// valueUpdate mirrors its value in t_stock_resoruce.
    /// </summary>
    public Slider s_qta;
    public InputField if_qta;
    public Button b_send;
    public GameObject p_confirm_resource;
    public Text t_confirm_resource;


    // Update is called once per frame
    void Update()
    {

        // The countdown only runs once an auction reply has set timerMax above zero.
        if (timerMax > 0)
        {
            timer -= Time.deltaTime;
            // Convert.ToInt32 rounds to the nearest whole second, with ties going to the even
            // number. So 59.6 seconds shows as 01m:00s and 59.4 seconds as 00m:59s.
            show_time(System.Convert.ToInt32(timer));
            if (timer < 0.0f)
            {
                Debug.Log("timer Zero reached !");
                // Once it passes zero, the countdown starts again from 3600 seconds. show_time
                // drops the hour part, so 3600 is printed as 00m:00s.
                timer = 3600.0f;
            }
        }

    }

    //Play Messages section

    public void Show_Messages()
    {
        // CleanPanel runs first, so this panel opens on its own. The captions are then set from
        // their localization keys.
        Singleton<load_interface>.Instance.CleanPanel();

        p_message.SetActive(true);
        t_message_description.text = Singleton<DIC>.Instance.LMan.getString("ui_messages");
        t_message_description_send.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_send");
        t_message_description_cancel.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_cancel");
        place_t_message_description_destination.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_destination");
        place_t_message_description_subject.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_subject");
        place_t_message_description_text.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_text");
        t_message_select_all.text = Singleton<DIC>.Instance.LMan.getString("t_description_message_select_all");
        T_message_description_delete.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_delete");

        // Opening the list always closes the compose panel and resets its flag, so the next
        // show_message_body call opens the form.
        p_message_body.SetActive(false);
        i_message_body = 0;

        // The lambda runs later, and only after a successful reply has replaced listMessages. On
        // failure the rows from before stay in place.
        StartCoroutine(icheck_message((status) =>
        {
            if (status != 0)
            {
                // GameObject.Find only returns active objects, so the row container must be active
                // when the reply arrives. Destroy waits until the end of the frame, so destroying
                // children inside this loop is fine.
                foreach (Transform child in GameObject.Find("p_background_messages").transform)
                {
                    Destroy(child.gameObject);
                }

                foreach (Messages datum in listMessages.list)
                {
                    // The new row gets no parent here before Init is called with its message.
                    GameObject row = Instantiate(message_prefab);
                    Message_Controller asController = row.GetComponent<Message_Controller>();
                    if (asController == null)
                    {
                        Debug.LogError("Controller error");
                        return;
                    }
                    asController.Init(datum);
                }

                // ForceUpdateCanvases brings the layout up to date before the content is moved to
                // a y offset of -5000.
                RectTransform r = contentPanel_Message.GetComponent<RectTransform>();
                Canvas.ForceUpdateCanvases();
                r.anchoredPosition = new Vector2(0f, -5000f);
            }
        }));
        StopCoroutine("icheck_message");
    }

    public void select_all_message()
    {
        // Flips the shared flag: 0 becomes 1 and any other value becomes 0. Every row under the
        // message container then receives the new value through Select.
        if (select_all == 0)
            select_all = 1;
        else
            select_all = 0;

        foreach (Transform child in GameObject.Find("p_background_messages").transform)
        {
            Message_Controller li = child.gameObject.GetComponent<Message_Controller>();
            li.Select(select_all);
        }
    }

    //Defence Force
    public void ShowDefenceForce(InMapObject original_data)
    {
        // All figures are cleared first. A city whose point value matches no level config
        // therefore shows zeros and has no profession rows, so none of the c controllers is
        // called.
        defenceForce.center = 0;
        defenceForce.center_percent = 0;
        defenceForce.left = 0;
        defenceForce.left_percent = 0;
        defenceForce.right = 0;
        defenceForce.right_percent = 0;
        defenceForce.cityvalue = original_data.point;
        defenceForce.list.Clear();

        // Every level config whose size equals the city's point value is applied. If two match,
        // the scalar figures come from the last one and the profession rows of both are added.
        foreach (Level_Config level in load_interface.DefenceConfig.level_config)
        {
            if (level.size == original_data.point)
            {
                defenceForce.center = level.center;
                defenceForce.center_percent = level.center_percent;
                defenceForce.left = level.left;
                defenceForce.left_percent = level.left_percent;
                defenceForce.right = level.right;
                defenceForce.right_percent = level.right_percent;
                defenceForce.cityvalue = level.size;


                foreach (Profession prof in level.professions)
                {
                    // The unit count scales with the city's population_old. For example, a
                    // profession qta of 3 in a city with population_old 40 gives 120 units.
                    defenceForce.list.Add(new force_defence_row
                    {
                        profession_id = prof.id,
                        qta = prof.qta * original_data.population_old

                    });
                }
            }
        }

        //Prepare Results

        foreach (force_defence_row row in defenceForce.list)
        {
            // Each row is routed by profession id to the controller with that number. It passes
            // the id, the unit count, the localized name under "rprofession_id_" plus the id, and
            // the matching reinforcement count from _reinforce. Rows with any other id are
            // ignored.
            if (row.profession_id == 14)
                c14.show_simple(14, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p14, 0);

            if (row.profession_id == 23)
                c23.show_simple(23, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p23, 0);

            if (row.profession_id == 15)
                c15.show_simple(15, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p15, 0);

            if (row.profession_id == 24)
                c24.show_simple(24, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p24, 0);

            if (row.profession_id == 16)
                c16.show_simple(16, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p16, 0);

            if (row.profession_id == 25)
                c25.show_simple(25, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p25, 0);

            if (row.profession_id == 22)
                c22.show_simple(22, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p22, 0);

            if (row.profession_id == 27)
                c27.show_simple(27, row.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + row.profession_id), _reinforce.p27, 0);
        }

        // These four calls run every time, whatever rows exist. Each passes 27 and 0 first, then a
        // resource path string, the matching reinforcement count from _reinforce, and its object
        // id.
        s894.show_simple(27, 0, "stores/detail/oggetti casse-armi", _reinforce.o894, 894);
        s950.show_simple(27, 0, "stores/detail/oggetti casse-armi3", _reinforce.o950, 950);
        s917.show_simple(27, 0, "stores/detail/oggetti casse-armi4", _reinforce.o917, 917);
        s928.show_simple(27, 0, "stores/detail/oggetti casse-armi6", _reinforce.o928, 928);
    }

    /// <summary>
    /// Fetches the reinforcement counts of one city. The request carries mode 0, the logged player,
    /// the city's object_id and every count set to 0. A successful reply replaces _reinforce and
    /// calls back.
    /// </summary>
    IEnumerator GetDefenceInCity(InMapObject original_data, System.Action<int> callback)
    {
        // doned becomes 1 only just before the callback, so the callback always receives 1. This
        // holds for every coroutine in this class that uses a doned variable, except
        // GoCheck_Industries.
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Npc_Reinforcement
        {
            mode = 0,
            player_id = load_interface.PlayerLogged.player_id,
            city_id = original_data.object_id,
            p14 = 0,
            p15 = 0,
            p16 = 0,
            p22 = 0,
            p23 = 0,
            p24 = 0,
            p25 = 0,
            p27 = 0,
            o894 = 0,
            o950 = 0,
            o917 = 0,
            o928 = 0,
            family_point = 0,
            personal_point = 0
        };

        // The object is serialized to JSON and sent URL-encoded in the form field "request". Every
        // coroutine here uses this form except icheck_medals.
        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/PutForce_Reinforcement"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        // An HTTPRequest can be yielded as an enumerator, so the coroutine resumes once BestHTTP
        // has finished the request, whatever its final state.
        yield return StartCoroutine(request);

        // Only a finished request with a success status reaches the callback. Server errors,
        // exceptions, aborts and both kinds of timeout are logged, and the caller is not called
        // back.
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    // The reply replaces the whole _reinforce object, and ShowDefenceForce reads
                    // it later.
                    _reinforce = JsonConvert.DeserializeObject<Npc_Reinforcement>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Fetches the logged player's messages. On success it replaces listMessages and then calls
    /// back.
    /// </summary>
    IEnumerator icheck_message(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Get_ListMessages
        {
            player_id = load_interface.PlayerLogged.player_id
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Get_Messages"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    listMessages = JsonConvert.DeserializeObject<List_Messages>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    public void show_message(Messages data)
    {
        // Text containing the marker "#SPYSPECIALREQUEST#" is a spy report. Splitting on '#' puts
        // the report kind before the marker in tokens[0] and the city id after it in tokens[2].
        // For "2#SPYSPECIALREQUEST#57" the tokens are "2", "SPYSPECIALREQUEST" and "57". If the
        // marker starts the text, tokens[0] is empty and neither report opens.
        if (data.msg_text.Contains("#SPYSPECIALREQUEST#"))
        {
            //tokinizer
            string[] tokens = data.msg_text.Split('#');

            //token[2] = Cityid

            var city = GameObject.Find("obj_" + tokens[2]);
            // The map object named "obj_" plus tokens[2] must exist and be active, because
            // GameObject.Find only returns active objects. Its CityMap_Controller supplies the
            // InMapObject that both reports request data for.
            CityMap_Controller _city_data = city.GetComponent<CityMap_Controller>();

            //Spy Army
            if (tokens[0] == "1")
            {

                // Kind "1" opens the army report. Captions, sender and subject are set at once;
                // the defence figures come once GetDefenceInCity succeeds.
                p_message_spy_army.gameObject.SetActive(true);

                t_message_spy_army_close.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_close");
                t_from_spy_army.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_from");
                t_from_name_spy_army.text = data.msg_from;
                t_subject_spy_army.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_subject");
                t_subject_name_spy_army.text = data.subject;

                //Defence Force

                StartCoroutine(GetDefenceInCity(_city_data.original_data, (status) =>
                {
                    if (status != 0)
                    {

                        // simple is called on all twelve controllers first. ShowDefenceForce then
                        // calls show_simple on the c controllers whose profession id has a row,
                        // and on all four s controllers.
                        c14.simple();
                        c23.simple();
                        c15.simple();
                        c24.simple();
                        s894.simple();
                        s950.simple();
                        c16.simple();
                        c25.simple();
                        c22.simple();
                        c27.simple();
                        s928.simple();
                        s917.simple();

                        ShowDefenceForce(_city_data.original_data);
                    }
                }));
                StopCoroutine("GetDefenceInCity");
            }

            //Spy Commercial
            if (tokens[0] == "2")
            {

                // Kind "2" opens the commercial report. The two kinds are tested separately, so a
                // tokens[0] other than "1" or "2" opens no panel.
                p_message_spy_commercial.gameObject.SetActive(true);

                t_message_spy_commercial_close.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_close");
                t_from_spy_commercial.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_from");
                t_from_name_spy_commercial.text = data.msg_from;
                t_subject_spy_commercial.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_subject");
                t_subject_name_spy_commercial.text = data.subject;


                t_description_property_spy_economic_family.text = Singleton<DIC>.Instance.LMan.getString("spy_economic_Family");

                // Each label is reset to its localized name and its icon hidden before the
                // request. Counts added at an earlier opening therefore do not pile up.
                t59.text = Singleton<DIC>.Instance.LMan.getString("t1_auction_house");
                i59.gameObject.SetActive(false);

                t874.text = Singleton<DIC>.Instance.LMan.getString("t2_auction_house");
                i874.gameObject.SetActive(false);

                t875.text = Singleton<DIC>.Instance.LMan.getString("t3_auction_house");
                i875.gameObject.SetActive(false);

                t876.text = Singleton<DIC>.Instance.LMan.getString("t4_auction_house");
                i876.gameObject.SetActive(false);

                t877.text = Singleton<DIC>.Instance.LMan.getString("t5_auction_house");
                i877.gameObject.SetActive(false);

                t878.text = Singleton<DIC>.Instance.LMan.getString("t6_auction_house");
                i878.gameObject.SetActive(false);

                t1200.text = Singleton<DIC>.Instance.LMan.getString("t7_auction_house");
                i1200.gameObject.SetActive(false);

                t1201.text = Singleton<DIC>.Instance.LMan.getString("t8_auction_house");
                i1201.gameObject.SetActive(false);

                t23.text = Singleton<DIC>.Instance.LMan.getString("f23");
                o23.gameObject.SetActive(false);

                t24.text = Singleton<DIC>.Instance.LMan.getString("f24");
                o24.gameObject.SetActive(false);

                t29.text = Singleton<DIC>.Instance.LMan.getString("f29");
                o29.gameObject.SetActive(false);

                t30.text = Singleton<DIC>.Instance.LMan.getString("f30");
                o30.gameObject.SetActive(false);

                t35.text = Singleton<DIC>.Instance.LMan.getString("f35");
                o35.gameObject.SetActive(false);


                t_description_property_spy_economic.text = Singleton<DIC>.Instance.LMan.getString("show_property_msg_spy_economic");

                // These counters start at zero each time a report opens, and the lambda below
                // captures them.
                int n59 = 0;
                int n874 = 0;
                int n875 = 0;
                int n876 = 0;
                int n877 = 0;
                int n878 = 0;
                int n1200 = 0;
                int n1201 = 0;
                int ntot = 0;

                int f23 = 0;
                int f24 = 0;
                int f29 = 0;
                int f30 = 0;
                int f35 = 0;


                StartCoroutine(GoCheck_Industries(_city_data.original_data, (status) =>
                {
                    // GoCheck_Industries also calls back with 0 when a successful reply has no
                    // body. In that case this block is skipped and playerIndustry keeps its old
                    // rows.
                    if (status != 0)
                    {

                        // Each industry row adds its number to the counter for its object id and,
                        // separately, to the counter for its family id, so one row can count in
                        // both; ntot adds up every row. Example: rows (874, family 23, 2) and
                        // (874, family 24, 3) give n874 = 5, f23 = 2 and f24 = 3.
                        foreach (Player_Industry_Row row in playerIndustry.industry)
                        {
                            if (row.object_id == 59)
                                n59 = n59 + row.number;

                            if (row.object_id == 874)
                                n874 = n874 + row.number;

                            if (row.object_id == 875)
                                n875 = n875 + row.number;

                            if (row.object_id == 876)
                                n876 = n876 + row.number;

                            if (row.object_id == 877)
                                n877 = n877 + row.number;

                            if (row.object_id == 878)
                                n878 = n878 + row.number;

                            if (row.object_id == 1200)
                                n1200 = n1200 + row.number;

                            if (row.object_id == 1201)
                                n1201 = n1201 + row.number;

                            if (row.family_id == 23)
                                f23 = f23 + row.number;

                            if (row.family_id == 24)
                                f24 = f24 + row.number;

                            if (row.family_id == 29)
                                f29 = f29 + row.number;

                            if (row.family_id == 30)
                                f30 = f30 + row.number;

                            if (row.family_id == 35)
                                f35 = f35 + row.number;

                            ntot = ntot + row.number;


                        }

                        // A positive total is added on a new line under the label, and its icon is
                        // shown. A total of zero leaves the label as reset and the icon hidden.
                        // For n874 = 5, the text becomes the localized name, a line break, then 5.
                        if (n59 > 0)
                        {
                            t59.text = t59.text + System.Environment.NewLine + n59;
                            i59.gameObject.SetActive(true);
                        }

                        if (n874 > 0)
                        {
                            t874.text = t874.text + System.Environment.NewLine + n874;
                            i874.gameObject.SetActive(true);
                        }

                        if (n875 > 0)
                        {
                            t875.text = t875.text + System.Environment.NewLine + n875;
                            i875.gameObject.SetActive(true);
                        }

                        if (n876 > 0)
                        {
                            t876.text = t876.text + System.Environment.NewLine + n876;
                            i876.gameObject.SetActive(true);
                        }

                        if (n877 > 0)
                        {
                            t877.text = t877.text + System.Environment.NewLine + n877;
                            i877.gameObject.SetActive(true);
                        }

                        if (n878 > 0)
                        {
                            t878.text = t878.text + System.Environment.NewLine + n878;
                            i878.gameObject.SetActive(true);
                        }

                        if (n1200 > 0)
                        {
                            t1200.text = t1200.text + System.Environment.NewLine + n1200;
                            i1200.gameObject.SetActive(true);
                        }

                        if (n1201 > 0)
                        {
                            t1201.text = t1201.text + System.Environment.NewLine + n1201;
                            i1201.gameObject.SetActive(true);
                        }

                        if (f23 > 0)
                        {
                            t23.text = t23.text + System.Environment.NewLine + f23;
                            o23.gameObject.SetActive(true);
                        }

                        if (f24 > 0)
                        {
                            t24.text = t24.text + System.Environment.NewLine + f24;
                            o24.gameObject.SetActive(true);
                        }

                        if (f29 > 0)
                        {
                            t29.text = t29.text + System.Environment.NewLine + f29;
                            o29.gameObject.SetActive(true);
                        }

                        if (f30 > 0)
                        {
                            t30.text = t30.text + System.Environment.NewLine + f30;
                            o30.gameObject.SetActive(true);
                        }

                        if (f35 > 0)
                        {
                            t35.text = t35.text + System.Environment.NewLine + f35;
                            o35.gameObject.SetActive(true);
                        }

                    }
                }));
                StopCoroutine("GoCheck_Industries");
            }

        }
        else
        {
            // Ordinary message: the read panel is shown with localized captions, and the sender,
            // subject and body are copied from the message.
            p_message_body_read.SetActive(true);

            t_from_d.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_from");
            t_subject_d.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_subject");
            t_bodytext_d.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_text");

            t_from.text = data.msg_from;
            t_subject.text = data.subject;
            t_bodytext.text = data.msg_text;

            t_message_description_close.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_close");
            t_message_description_reply.text = Singleton<DIC>.Instance.LMan.getString("t_message_description_reply");
        }
    }

    /// <summary>
    /// Toggles the compose panel, and closes the read panel first in either case. Opening sets
    /// i_message_body to 1. Closing sets it to 0 and empties destination, subject and text.
    /// </summary>
    public void show_message_body()
    {
        if (p_message_body_read.activeInHierarchy)
        {
            p_message_body_read.SetActive(false);
        }

        if (i_message_body == 0)
        {
            p_message_body.SetActive(true);
            i_message_body = 1;
        }
        else
        {
            p_message_body.SetActive(false);
            i_message_body = 0;
            f_message_destination.text = string.Empty;
            f_message_subject.text = string.Empty;
            f_message_text.text = string.Empty;
        }


    }

    /// <summary>
    /// Closes the compose panel without sending. Unlike show_message_body, it always closes and
    /// clears the form, whatever the flag says.
    /// </summary>
    public void cancel_message()
    {
        p_message_body.SetActive(false);
        i_message_body = 0;
        f_message_destination.text = string.Empty;
        f_message_subject.text = string.Empty;
        f_message_text.text = string.Empty;
    }

    /// <summary>
    /// Sends the composed message. On success the form is cleared and Show_Messages reloads the
    /// list. On failure nothing is called back and the typed text stays.
    /// </summary>
    public void send_message()
    {

        StartCoroutine(isend_message((status) =>
        {
            if (status != 0)
            {
                cancel_message();
                Show_Messages();
            }

        }));
        StopCoroutine("isend_message");
    }

    /// <summary>
    /// Builds the message from the logged player's in-game name and the three compose fields, read
    /// when the coroutine starts, and posts it. Only the success status of the reply is used.
    /// </summary>
    IEnumerator isend_message(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Ins_Messages
        {
            msg_from = load_interface.PlayerInGameData.PlayeringameInformations.name,
            msg_to = f_message_destination.text,
            subject = f_message_subject.text,
            msg_text = f_message_text.text
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Ins_PMessages"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        print(serialized);
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Enables send only when destination, subject and text all have text. Each filled field adds
    /// 1, so with an empty subject status ends at 2 and the button stays disabled. A field holding
    /// only spaces still counts as filled.
    /// </summary>
    public void check_message()
    {
        int status = 0;

        if (f_message_destination.text.Length > 0)
        {
            status = status + 1;
        }

        if (f_message_subject.text.Length > 0)
        {
            status = status + 1;
        }

        if (f_message_text.text.Length > 0)
        {
            status = status + 1;
        }

        if (status == 3)
            i_message_send.interactable = true;
        else
            i_message_send.interactable = false;
    }

    /// <summary>
    /// Clears the read fields and hides all three read panels, so it closes an ordinary message and
    /// either spy report alike.
    /// </summary>
    public void close_message()
    {
        t_from.text = string.Empty;
        t_subject.text = string.Empty;
        t_bodytext.text = string.Empty;

        p_message_body_read.SetActive(false);

        //Spy Army
        p_message_spy_army.gameObject.SetActive(false);

        //Spy Commercial
        p_message_spy_commercial.gameObject.SetActive(false);
    }

    /// <summary>
    /// Fills the compose form from the open message, adding "Re: " before the subject, so
    /// "Supplies" becomes "Re: Supplies". Sender and subject are copied before the read fields are
    /// cleared; in the reverse order the copies would be empty.
    /// </summary>
    public void reply_message()
    {
        f_message_destination.text = t_from.text;
        f_message_subject.text = "Re: " + t_subject.text;
        t_from.text = string.Empty;
        t_subject.text = string.Empty;
        t_bodytext.text = string.Empty;

        p_message_body_read.SetActive(false);
        p_message_body.SetActive(true);
    }

    /// <summary>
    /// Calls Delete on every row whose t_selector toggle is on. Rows that are not selected stay,
    /// and the list is not reloaded here.
    /// </summary>
    public void delete_message()
    {

        foreach (Transform child in GameObject.Find("p_background_messages").transform)
        {
            Message_Controller li = child.gameObject.GetComponent<Message_Controller>();

            if (li.t_selector.isOn == true)
                li.Delete();
        }
    }

    /// <summary>
    /// Opens the messages panel with a compose form addressed to player_name. Show_Messages resets
    /// the flag to 0, so show_message_body then opens the form rather than closing it. The
    /// destination is filled in last.
    /// </summary>
    public void to_player_message(string player_name)
    {
        Show_Messages();
        show_message_body();
        f_message_destination.text = player_name;
    }

    //General Map LabelText
    IEnumerator GoCheck_Industries(InMapObject data_original, System.Action<int> callback)
    {

        int doned = 0;
        Global globaldata = new Global();

        // Asks for the industries of the given city in the current language, with player_id 0. A
        // success with a body replaces playerIndustry and calls back with 1. A success without a
        // body calls back with 0.
        var pd = new Get_Player_Industry
        {
            player_id = 0,
            city_id = data_original.object_id,
            language_id = Singleton<DIC>.Instance.language_id
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/GetPlayerIndustry"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    if (request.Response.DataAsText != null)
                    {
                        doned = 1;
                        playerIndustry = JsonConvert.DeserializeObject<Player_Industry>(request.Response.DataAsText);
                    }
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    //Inventory
    public void Show_Inventory(int type)
    {

        // Opens the inventory. type picks the tab drawn after loading, and 0 stands for the type
        // 20 tab.
        Singleton<load_interface>.Instance.CleanPanel();

        t_inventory_description.text = Singleton<DIC>.Instance.LMan.getString("ui_inventory");

        t_description_consumable.text = Singleton<DIC>.Instance.LMan.getString("t_description_consumable");
        t_description_power.text = Singleton<DIC>.Instance.LMan.getString("t_description_power");
        t_description_store.text = Singleton<DIC>.Instance.LMan.getString("t_description_store");

        // The separate inventory panel is closed if it is open before p_inventory is shown.
        if (UI_inventory_panel.activeInHierarchy)
        {
            UI_inventory_panel.gameObject.SetActive(false);
        }

        p_inventory.SetActive(true);

        // On success, the three tab badges count item entries of type 20, 30 and 40. Every entry
        // counts once, whatever its qta or can_inventory; Show_Inventory_data does filter on those
        // two. The chosen tab is drawn after that.
        StartCoroutine(get_listItem((status) =>
        {
            if (status != 0)
            {
                int qta_consumable = 0;
                int qta_power = 0;
                int qta_store = 0;

                foreach (Item_Stock item in listItem.List_Item)
                {
                    if (item.object_type_id == 20)
                        qta_consumable++;

                    if (item.object_type_id == 30)
                        qta_power++;

                    if (item.object_type_id == 40)
                        qta_store++;
                }

                t_qta_consumable.text = qta_consumable.ToString();
                t_qta_power.text = qta_power.ToString();
                t_qta_store.text = qta_store.ToString();

                // Type 0 falls back to 20, and any other value is passed on as it is.
                // Show_Inventory(30) draws type 30.
                if (type == 0)
                    Show_Inventory_data(20);
                else
                    Show_Inventory_data(type);
            }
        }));
        StopCoroutine("get_listItem");

        // This scroll runs right after the coroutine starts, before the reply. Show_Inventory_data
        // sets its own offset when it draws the rows later.
        RectTransform r = p_background_details.GetComponent<RectTransform>();
        Canvas.ForceUpdateCanvases();
        r.anchoredPosition = new Vector2(0f, -4000f);
    }

    /// <summary>
    /// Loads the logged player's inventory in the current language and replaces listItem on
    /// success. Fortress_Show also starts it with an empty callback, just to refresh listItem.
    /// </summary>
    IEnumerator get_listItem(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Get_ListItem
        {
            player_id = load_interface.PlayerLogged.player_id,
            language_id = Singleton<DIC>.Instance.language_id
        };

        string serialized = JsonConvert.SerializeObject(pd);
        print(serialized);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Get_Inventory"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    listItem = JsonConvert.DeserializeObject<List_Item_Stock>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    public void Close_Inventory()
    {
        UI_inventory_panel.gameObject.SetActive(false);
    }

    /// <summary>
    /// Redraws the inventory rows for one object type from listItem, without a new request.
    /// </summary>
    public void Show_Inventory_data(int object_type_id)
    {

        foreach (Transform child in GameObject.Find("p_background_details").transform)
        {
            Destroy(child.gameObject);
        }

        foreach (Item_Stock item in listItem.List_Item)
        {
            // A row is drawn only when can_inventory is 1, the type matches and qta is above 0.
            // For example, an item of type 20 with qta 0 is skipped.
            if (item.can_inventory == 1 && item.object_type_id == object_type_id && item.qta > 0)
            {
                GameObject row = Instantiate(inventory_item_prefab);
                Inventory_Item_Controller asController = row.GetComponent<Inventory_Item_Controller>();
                if (asController == null)
                {
                    Debug.LogError("Controller error");
                    return;
                }
                asController.Init(item);
            }
        }
        // The container is looked up by name again, so it must be active. After a layout pass its
        // content is moved to a y offset of -6000.
        RectTransform r = GameObject.Find("p_background_details").GetComponent<RectTransform>();
        Canvas.ForceUpdateCanvases();
        r.anchoredPosition = new Vector2(0f, -6000f);
    }

    /// <summary>
    /// Tab handler for type 20. The two handlers below draw types 30 and 40, the same codes that
    /// Show_Inventory counts.
    /// </summary>
    public void Show_Inventory_created()
    {
        Show_Inventory_data(20);
    }

    public void Show_Inventory_power()
    {
        Show_Inventory_data(30);
    }

    public void Show_Inventory_store()
    {
        Show_Inventory_data(40);
    }

    /// <summary>
    /// Redeems the code in t_code. On a successful reply the field is cleared and Show_Inventory(0)
    /// reloads the inventory on the type 20 tab.
    /// </summary>
    public void Object_Redeem()
    {
        StartCoroutine(redeem_object((status) =>
        {
            if (status != 0)
            {
                t_code.text = string.Empty;
                Show_Inventory(0);
            }
        }));
        StopCoroutine("get_listItem");
    }

    /// <summary>
    /// Posts the player id and the code. Any successful HTTP reply is stored in ResultRedeem and
    /// calls back, without the result being inspected here.
    /// </summary>
    IEnumerator redeem_object(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Object_Redeem
        {
            player_id = load_interface.PlayerLogged.player_id,
            code = t_code.text
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Object_Redeem"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    ResultRedeem = JsonConvert.DeserializeObject<Result>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    //Auction
    public void Show_Auction()
    {
        // Opens the auction house: sets the captions, clears the category highlights, fetches the
        // list, updates the category badges and reopens the last category.
        Singleton<load_interface>.Instance.CleanPanel();

        t_auction_description.text = Singleton<DIC>.Instance.LMan.getString("ui_auction_house");
        t_newauction_description.text = Singleton<DIC>.Instance.LMan.getString("t_newauction_description");

        // Each category button's caption is its child named "t_" plus the category name, set from
        // that category's own localization key.
        var farm_child = b_farm.transform.Find("t_farm");
        Text farmtext = farm_child.GetComponent<Text>();
        farmtext.text = Singleton<DIC>.Instance.LMan.getString("t1_auction_house");

        var forge_child = b_forge.transform.Find("t_forge");
        Text forgetext = forge_child.GetComponent<Text>();
        forgetext.text = Singleton<DIC>.Instance.LMan.getString("t2_auction_house");

        var tailors_child = b_tailors.transform.Find("t_tailors");
        Text tailorstext = tailors_child.GetComponent<Text>();
        tailorstext.text = Singleton<DIC>.Instance.LMan.getString("t4_auction_house");

        var carpentry_child = b_carpentry.transform.Find("t_carpentry");
        Text carpentrytext = carpentry_child.GetComponent<Text>();
        carpentrytext.text = Singleton<DIC>.Instance.LMan.getString("t5_auction_house");

        var taverns_child = b_taverns.transform.Find("t_taverns");
        Text tavernstext = taverns_child.GetComponent<Text>();
        tavernstext.text = Singleton<DIC>.Instance.LMan.getString("t6_auction_house");

        var ceramics_child = b_ceramics.transform.Find("t_ceramics");
        Text ceramicstext = ceramics_child.GetComponent<Text>();
        ceramicstext.text = Singleton<DIC>.Instance.LMan.getString("t3_auction_house");

        var alchemist_child = b_alchemist.transform.Find("t_alchemist");
        Text alchemisttext = alchemist_child.GetComponent<Text>();
        alchemisttext.text = Singleton<DIC>.Instance.LMan.getString("t7_auction_house");

        var armory_child = b_armory.transform.Find("t_armory");
        Text armorytext = armory_child.GetComponent<Text>();
        armorytext.text = Singleton<DIC>.Instance.LMan.getString("t8_auction_house");

        // All eight highlights are hidden before the fetch. ShowTypeAuction switches one of them
        // back on later.
        var farm_selected = b_farm.transform.Find("p_selected");
        Image farm_selected_image = farm_selected.GetComponent<Image>();
        farm_selected_image.gameObject.SetActive(false);

        var forge_selected = b_forge.transform.Find("p_selected");
        Image forge_selected_image = forge_selected.GetComponent<Image>();
        forge_selected_image.gameObject.SetActive(false);

        var tailors_selected = b_tailors.transform.Find("p_selected");
        Image tailors_selected_image = tailors_selected.GetComponent<Image>();
        tailors_selected_image.gameObject.SetActive(false);

        var carpentry_selected = b_carpentry.transform.Find("p_selected");
        Image carpentry_selected_image = carpentry_selected.GetComponent<Image>();
        carpentry_selected_image.gameObject.SetActive(false);

        var taverns_selected = b_taverns.transform.Find("p_selected");
        Image taverns_selected_image = taverns_selected.GetComponent<Image>();
        taverns_selected_image.gameObject.SetActive(false);

        var ceramics_selected = b_ceramics.transform.Find("p_selected");
        Image ceramics_selected_image = ceramics_selected.GetComponent<Image>();
        ceramics_selected_image.gameObject.SetActive(false);

        var alchemist_selected = b_alchemist.transform.Find("p_selected");
        Image alchemist_selected_image = alchemist_selected.GetComponent<Image>();
        alchemist_selected_image.gameObject.SetActive(false);

        var armory_selected = b_armory.transform.Find("p_selected");
        Image armory_selected_image = armory_selected.GetComponent<Image>();
        armory_selected_image.gameObject.SetActive(false);

        // The panel is shown before the fetch starts. show_element and hidden_element look up the
        // buttons by name with GameObject.Find, which only returns active objects.
        p_auction_house.SetActive(true);
        StartCoroutine(get_listAuction((status) =>
        {
            if (status != 0)
            {
                // TimetoNew from the reply, in seconds, is displayed and copied into timer and
                // timerMax, which starts the countdown in Update.
                show_time(listAuction.TimetoNew);
                timerMax = listAuction.TimetoNew;
                timer = timerMax;

                int n59 = 0;
                int n874 = 0;
                int n875 = 0;
                int n876 = 0;
                int n877 = 0;
                int n878 = 0;
                int n1200 = 0;
                int n1201 = 0;

                // Counts auction entries per object id. Each of the eight ids belongs to one
                // button: 59 farm, 874 forge, 875 tailors, 876 carpentry, 877 taverns, 878
                // ceramics, 1200 alchemist, 1201 armory. Entries with other ids are not counted.
                foreach (Auction item in listAuction.AuctionList)
                {
                    if (item.object_id == 59)
                        n59++;

                    if (item.object_id == 874)
                        n874++;

                    if (item.object_id == 875)
                        n875++;

                    if (item.object_id == 876)
                        n876++;

                    if (item.object_id == 877)
                        n877++;

                    if (item.object_id == 878)
                        n878++;

                    if (item.object_id == 1200)
                        n1200++;

                    if (item.object_id == 1201)
                        n1201++;

                }
                // A category with entries gets a white button and a badge showing its count. An
                // empty one gets a black button and no badge.
                if (n59 > 0)
                    show_element("farm", n59);
                else
                    hidden_element("farm");

                if (n874 > 0)
                    show_element("forge", n874);
                else
                    hidden_element("forge");

                if (n875 > 0)
                    show_element("tailors", n875);
                else
                    hidden_element("tailors");

                if (n876 > 0)
                    show_element("carpentry", n876);
                else
                    hidden_element("carpentry");

                if (n877 > 0)
                    show_element("taverns", n877);
                else
                    hidden_element("taverns");

                if (n878 > 0)
                    show_element("ceramics", n878);
                else
                    hidden_element("ceramics");

                if (n1200 > 0)
                    show_element("alchemist", n1200);
                else
                    hidden_element("alchemist");

                if (n1201 > 0)
                    show_element("armory", n1201);
                else
                    hidden_element("armory");

                // Reopening original_type makes a second list request inside ShowTypeAuction, and
                // the rows are built from that second reply.
                ShowTypeAuction(original_type);
            }
        }));
        StopCoroutine("get_listAuction");
    }

    /// <summary>
    /// Requests the auction list with propertyplayer_id 0, activity_id 0 and the current language,
    /// and replaces listAuction on success.
    /// </summary>
    IEnumerator get_listAuction(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Get_List_Auction
        {
            propertyplayer_id = 0,
            language_id = Singleton<DIC>.Instance.language_id,
            activity_id = 0
        };

        string serialized = JsonConvert.SerializeObject(pd);

        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/GetList_Auction"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    listAuction = JsonConvert.DeserializeObject<List_Auction>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Shows the auctions of one category. It fetches the list again and, on success, stores type
    /// as original_type, stops the refresh schedule, moves the highlight, rebuilds the rows and
    /// starts the schedule again.
    /// </summary>
    public void ShowTypeAuction(int type)
    {
        StartCoroutine(get_listAuction((status) =>
        {
            if (status != 0)
            {
                original_type = type;
                // The pending refresh is cancelled here, before Start_Update below. A rebuild
                // therefore leaves a single repeating refresh instead of adding a second one.
                End_Update();
                var farm_selected = b_farm.transform.Find("p_selected");
                Image farm_selected_image = farm_selected.GetComponent<Image>();
                farm_selected_image.gameObject.SetActive(false);

                var forge_selected = b_forge.transform.Find("p_selected");
                Image forge_selected_image = forge_selected.GetComponent<Image>();
                forge_selected_image.gameObject.SetActive(false);

                var tailors_selected = b_tailors.transform.Find("p_selected");
                Image tailors_selected_image = tailors_selected.GetComponent<Image>();
                tailors_selected_image.gameObject.SetActive(false);

                var carpentry_selected = b_carpentry.transform.Find("p_selected");
                Image carpentry_selected_image = carpentry_selected.GetComponent<Image>();
                carpentry_selected_image.gameObject.SetActive(false);

                var taverns_selected = b_taverns.transform.Find("p_selected");
                Image taverns_selected_image = taverns_selected.GetComponent<Image>();
                taverns_selected_image.gameObject.SetActive(false);

                var ceramics_selected = b_ceramics.transform.Find("p_selected");
                Image ceramics_selected_image = ceramics_selected.GetComponent<Image>();
                ceramics_selected_image.gameObject.SetActive(false);

                // Only the button whose id equals type is highlighted. A type outside the eight
                // ids leaves all highlights hidden.
                if (type == 59)
                {
                    farm_selected_image.gameObject.SetActive(true);
                }

                if (type == 874)
                {
                    forge_selected_image.gameObject.SetActive(true);
                }

                if (type == 875)
                {
                    tailors_selected_image.gameObject.SetActive(true);
                }

                if (type == 876)
                {
                    carpentry_selected_image.gameObject.SetActive(true);
                }

                if (type == 877)
                {
                    taverns_selected_image.gameObject.SetActive(true);
                }

                if (type == 878)
                {
                    ceramics_selected_image.gameObject.SetActive(true);
                }

                // The alchemist and armory highlights are set straight from the comparison, which
                // has the same effect as the if blocks above.
                b_alchemist.transform.Find("p_selected").gameObject.SetActive(type == 1200);
                b_armory.transform.Find("p_selected").gameObject.SetActive(type == 1201);

                // Old auction rows are destroyed only once the new list has arrived, so a failed
                // request leaves them on screen.
                foreach (Transform child in GameObject.Find("p_background_auction").transform)
                {
                    Destroy(child.gameObject);
                }

                // i numbers the listed rows from 1, in list order. Three entries of 874 get 1, 2
                // and 3, and entries of other categories do not advance it.
                int i = 0;

                foreach (Auction item in listAuction.AuctionList)
                {
                    if (item.object_id == type)
                    {

                        GameObject row = Instantiate(auction_prefab);
                        Auction_Item_Controller asController = row.GetComponent<Auction_Item_Controller>();
                        if (asController == null)
                        {
                            // A row without Auction_Item_Controller logs an error and returns.
                            // That skips SnapTo and Start_Update, so the periodic refresh stays
                            // stopped.
                            Debug.LogError("Controller error");
                            return;
                        }

                        i = i + 1;
                        asController.Init(item, i);
                    }

                }
                SnapTo();
                Start_Update();
            }
        }));
        StopCoroutine("get_listAuction");

    }

    /// <summary>
    /// Schedules Update_Auction by name, first after 10 seconds and then every 40 seconds, until
    /// End_Update or Close cancels it. Each successful ShowTypeAuction cancels this and calls it
    /// again, so after a successful refresh the next one is due 10 seconds later.
    /// </summary>
    public void Start_Update()
    {
        InvokeRepeating("Update_Auction", 10.0f, 40.0f);
    }

    /// <summary>
    /// Cancels every pending Update_Auction invoke on this component.
    /// </summary>
    public void End_Update()
    {
        CancelInvoke("Update_Auction");
    }

    /// <summary>
    /// Forces a canvas layout pass, then moves the auction content to a y offset of -2000.
    /// </summary>
    void SnapTo()
    {
        RectTransform r = p_background_auction.GetComponent<RectTransform>();
        Canvas.ForceUpdateCanvases();
        r.anchoredPosition = new Vector2(0f, -2000f);
    }

    /// <summary>
    /// Writes seconds into t_newauction_time as minutes and seconds of a TimeSpan. The hours are
    /// dropped, so 125 gives 02m:05s and 3725 also gives 02m:05s.
    /// </summary>
    void show_time(int seconds)
    {
        System.TimeSpan t = System.TimeSpan.FromSeconds(seconds);
        string answer = string.Format("{0:D2}m:{1:D2}s",
                                t.Minutes,
                                t.Seconds);

        t_newauction_time.text = answer;
    }

    /// <summary>
    /// Marks a category as empty. It finds the button named "b_" plus the name, turns its Image
    /// black and hides its child badge named "p_" plus the name. For "farm" this affects b_farm and
    /// p_farm.
    /// </summary>
    void hidden_element(string element)
    {
        var element_background = GameObject.Find("b_" + element);
        Image element_image = element_background.GetComponent<Image>();
        element_image.color = Color.black;

        var element_quadre = element_background.transform.Find("p_" + element);
        Image element_quadre_image = element_quadre.GetComponent<Image>();
        element_quadre_image.gameObject.SetActive(false);
    }

    /// <summary>
    /// Marks a category as filled: a white button, a visible badge, and the badge's "t_n_" text set
    /// to the count. show_element("forge", 3) writes 3 into t_n_forge under p_forge.
    /// </summary>
    void show_element(string element, int number)
    {
        var element_background = GameObject.Find("b_" + element);
        Image element_image = element_background.GetComponent<Image>();
        element_image.color = Color.white;

        var element_quadre = element_background.transform.Find("p_" + element);
        Image element_quadre_image = element_quadre.GetComponent<Image>();
        element_quadre_image.gameObject.SetActive(true);

        // The count text is a child of the badge, not of the button, so it is reached through p_
        // plus the name first.
        var element_text = element_background.transform.Find("p_" + element).transform.Find("t_n_" + element);
        Text element_text_text = element_text.GetComponent<Text>();
        element_text_text.text = number.ToString();
    }


    /// <summary>
    /// Periodic refresh, called by name through InvokeRepeating. Show_Auction only starts its
    /// requests, so the loop below removes the rows still on screen. The new rows appear when the
    /// reply inside ShowTypeAuction arrives.
    /// </summary>
    public void Update_Auction()
    {
        Show_Auction();

        // The container is looked up by name, so it must be active when the invoke fires.
        if (GameObject.Find("p_background_auction").transform.childCount > 0)
        {
            foreach (Transform child in GameObject.Find("p_background_auction").transform)
            {
                Destroy(child.gameObject);
            }
        }
    }

    //RANSOM

    public void Open_Ransom()
    {
        // Opens the ransom panel. The family's ransoms are listed only after a successful reply.
        Singleton<load_interface>.Instance.CleanPanel();
        UI_ransom.gameObject.SetActive(true);

        t_description_ransom.text = Singleton<DIC>.Instance.LMan.getString("ui_ransom");
        t_help_ransom.text = Singleton<DIC>.Instance.LMan.getString("t_ransom");

        StartCoroutine(get_listransom((status) =>
        {
            if (status != 0)
            {
                // Old rows under p_list_ransom are destroyed only in the callback, so a failed
                // fetch leaves the earlier list showing.
                foreach (Transform child in GameObject.Find("p_list_ransom").transform)
                {
                    Destroy(child.gameObject);
                }

                // Each Ransom gets a prefab row through Ransom_Controller.Init. A row without the
                // controller stops the rest of the list.
                foreach (Ransom datum in ransomList.ransom)
                {
                    GameObject row = Instantiate(ransom_prefab);
                    Ransom_Controller asController = row.GetComponent<Ransom_Controller>();
                    if (asController == null)
                    {
                        Debug.LogError("Controller error");
                        return;
                    }

                    asController.Init(datum);
                }
            }
        }));
        StopCoroutine("get_listransom");
    }

    /// <summary>
    /// Requests the ransoms for the family_id in the logged player's in-game data, and replaces
    /// ransomList on success.
    /// </summary>
    IEnumerator get_listransom(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Get_ListRansom
        {
            family_id = load_interface.PlayerInGameData.PlayeringameInformations.family_id
        };

        string serialized = JsonConvert.SerializeObject(pd);

        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/GetList_Ransom"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    ransomList = JsonConvert.DeserializeObject<List_Ransom>(request.Response.DataAsText);
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Stores the chosen ransom in _ransom, which both free_ransom and the later reputation update
    /// read, then asks for confirmation.
    /// </summary>
    public void Confirm_free_ransom(Ransom data)
    {
        _ransom = data;

        p_confirm_ransom.SetActive(true);
        t_confirm_ransom_text.text = Singleton<DIC>.Instance.LMan.getString("t_conferm_ransom");
    }

    /// <summary>
    /// Frees the stored ransom. On success it closes the confirmation, reloads the ransom list and
    /// asks load_interface to refresh the player's money.
    /// </summary>
    public void Confirm_yes_free_ransom()
    {

        StartCoroutine(free_ransom((status) =>
        {
            if (status != 0)
            {
                p_confirm_ransom.SetActive(false);
                Open_Ransom();
                Singleton<load_interface>.Instance.GetPlayerMoney(load_interface.PlayerLogged.player_id);

                // Reputation is updated locally by adding the ransom's reputation_personal to the
                // stored family_reputation. It is not fetched again.
                load_interface.PlayerInGameData.PlayeringameInformations.family_reputation = load_interface.PlayerInGameData.PlayeringameInformations.family_reputation + _ransom.reputation_personal;
                // The "n0" format follows the current culture. Where that culture groups digits
                // with commas, they are turned into dots, so 1234567 is shown as 1.234.567.
                Singleton<load_interface>.Instance.t_point.text = Singleton<DIC>.Instance.LMan.getString("t_description_rank_points") + " " + load_interface.PlayerInGameData.PlayeringameInformations.family_reputation.ToString("n0").Replace(",", ".");
            }
        }));

    }

    /// <summary>
    /// Closes the confirmation without sending anything. _ransom keeps the last choice.
    /// </summary>
    public void Confirm_no_free_ransom()
    {
        p_confirm_ransom.SetActive(false);
    }

    /// <summary>
    /// Posts the chosen ransom's id together with the logged player's id. Only the success status
    /// of the reply is used.
    /// </summary>
    IEnumerator free_ransom(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();

        var pd = new Free_Ransom
        {
            id = _ransom.id,
            player_id = load_interface.PlayerLogged.player_id
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/FreeRansom"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    public void Close_Ransom()
    {
        UI_ransom.gameObject.SetActive(false);
    }

    //Age Info
    public void open_age_panel()
    {
        // Shows the era panel and its two localized descriptions, then sets up the six medal
        // controllers.
        ui_panel_age.gameObject.SetActive(true);
        t_description_age_1.text = Singleton<DIC>.Instance.LMan.getString("t_age_des1");
        t_description_age_2.text = Singleton<DIC>.Instance.LMan.getString("t_age_des2");

        // Each controller gets the current era and era_age from load_interface's istance and its
        // own mode string, and Init is called only after all three fields are set.
        meda_1all.age = Singleton<load_interface>.Instance.istance.era;
        meda_1all.mode = "1all";
        meda_1all.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_1all.Init();

        meda_1gen.age = Singleton<load_interface>.Instance.istance.era;
        meda_1gen.mode = "1gen";
        meda_1gen.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_1gen.Init();

        meda_2gen.age = Singleton<load_interface>.Instance.istance.era;
        meda_2gen.mode = "2gen";
        meda_2gen.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_2gen.Init();

        meda_3gen.age = Singleton<load_interface>.Instance.istance.era;
        meda_3gen.mode = "3gen";
        meda_3gen.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_3gen.Init();

        meda_1fig.age = Singleton<load_interface>.Instance.istance.era;
        meda_1fig.mode = "1fig";
        meda_1fig.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_1fig.Init();

        meda_1eco.age = Singleton<load_interface>.Instance.istance.era;
        meda_1eco.mode = "1eco";
        meda_1eco.age_int = Singleton<load_interface>.Instance.istance.era_age;
        meda_1eco.Init();
    }

    public void close_age_panel()
    {
        ui_panel_age.gameObject.SetActive(false);
    }

    /// <summary>
    /// Opens another player's profile. show_profile runs only after a successful medal reply.
    /// </summary>
    public void to_player_profile(int player_id)
    {
        i_profile_player_id = player_id;

        StartCoroutine(icheck_medals((status) =>
        {
            if (status != 0)
            {
                show_profile();
            }
        }));
        StopCoroutine("icheck_medals");

    }

    /// <summary>
    /// Requests medals and profile data for i_profile_player_id, which must be set beforehand.
    /// </summary>
    IEnumerator icheck_medals(System.Action<int> callback)
    {

        int doned = 0;
        Global globaldata = new Global();

        var pd = new GetMedals
        {
            player_id = i_profile_player_id
        };

        var serialized = JsonConvert.SerializeObject(pd);

        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Get_IstanceMedal"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        // Unlike the other requests in this class, this one sends its JSON in the form field
        // "content".
        request.AddField("content", serialized);
        request.Send();
        print(serialized);

        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    _playerMedals = JsonConvert.DeserializeObject<PlayerMedals>(request.Response.DataAsText);
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Draws the profile held in _playerMedals, so icheck_medals must have succeeded first.
    /// </summary>
    public void show_profile()
    {


        ui_profile.gameObject.SetActive(true);

        // Only the part of player_emblem before the first dot is used, because Resources.Load
        // takes paths without a file extension. For example, "lion.png" loads "emblem/lion".
        string[] emblem_parts = _playerMedals.player_emblem.Split(new string[] { "." }, System.StringSplitOptions.None);
        i_profile_player_emblem.sprite = Resources.Load<Sprite>("emblem/" + emblem_parts[0]);
        // The family emblem name is used as it is, under emblem_custom.
        i_profile_player_family.sprite = Resources.Load<Sprite>("emblem_custom/" + _playerMedals.family_emblem);

        // The header shows the rank and player name, with the family name on a second line.
        t_profile_player_name.text = _playerMedals.family_rank + " " + _playerMedals.player_name + System.Environment.NewLine + _playerMedals.family_name;

        // Old medal rows are destroyed first. grp_medal_profile must be active for GameObject.Find
        // to find it.
        foreach (Transform child in GameObject.Find("grp_medal_profile").transform)
        {
            Destroy(child.gameObject);
        }

        nomedals.text = Singleton<DIC>.Instance.LMan.getString("nomedals");
        // The no-medals text is shown only when the medal list is empty.
        if (_playerMedals.medal.Count == 0)
            nomedals.gameObject.SetActive(true);
        else
            nomedals.gameObject.SetActive(false);

        // For each medal, a prefab row is made and Append is called. The medal's era, era_age and
        // type are copied into age, age_int and mode before Init. A row without the controller
        // stops the rest of the list and the scroll.
        foreach (Medal datum in _playerMedals.medal)
        {

            GameObject row = Instantiate(medals_prefab);
            medals_controller asController = row.GetComponent<medals_controller>();
            if (asController == null)
            {
                Debug.LogError("Controller error");
                return;
            }

            asController.Append();

            asController.age = datum.era;

            asController.age_int = datum.era_age;

            asController.mode = datum.type;
            asController.Init();
        }



        // After a layout pass, the message scroll content is moved to a y offset of -2000.
        RectTransform r = contentPanel_Message.GetComponent<RectTransform>();
        Canvas.ForceUpdateCanvases();
        r.anchoredPosition = new Vector2(0f, -2000f);
    }

    public void close_profile()
    {
        ui_profile.gameObject.SetActive(false);
    }

    //Fortress

    public void Fortress_GetConfig()
    {
        // Loads the fortress level requirements into _fortresslevel without drawing anything.
        StartCoroutine(get_fotresslevel((start) =>
        {
        }));
    }

    /// <summary>
    /// start is always 1, so the callback only ever receives 1. A successful reply replaces
    /// _fortresslevel.
    /// </summary>
    IEnumerator get_fotresslevel(System.Action<int> callback)
    {
        int start = 1;
        Global globaldata = new Global();

        var pd = new GetIstance
        {
            istance_id = 12
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Get_FortressLevel"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    _fortresslevel = JsonConvert.DeserializeObject<FortressLevelList>(request.Response.DataAsText);
                    callback(start);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Opens the fortress of a city and shows what the next level needs and what has been donated
    /// so far.
    /// </summary>
    public void Fortress_Show(int city_id)
    {
        _original_city_id = city_id;
        // The object named "fortress_" plus the id must exist and be active. Its
        // CityMap_Controller supplies the level and emblem shown.
        var city = GameObject.Find("fortress_" + city_id);
        CityMap_Controller _city_data = city.GetComponent<CityMap_Controller>();

        InMapObject data = _city_data.original_data;

        UI_Fortress.gameObject.SetActive(true);

        // The donation controls are hidden and the slider is set to zero. With min and max both 0,
        // the slider can only hold 0 until a material is picked.
        grp_resource.gameObject.SetActive(false);
        s_qta.value = 0.0f;
        s_qta.normalizedValue = 0.0f;
        s_qta.minValue = 0.0f;
        s_qta.maxValue = 0.0f;

        i_familyfortress.sprite = Resources.Load<Sprite>("emblem_custom/" + data.family_emblem);

        // The level is wrapped in <b> tags, so it appears bold on a label that has rich text
        // enabled.
        t_fortressdata.text = Singleton<DIC>.Instance.LMan.getString("level_info") + System.Environment.NewLine + "<b>" + data.family_fortress_level + "</b>";

        t_fortresstips.text = Singleton<DIC>.Instance.LMan.getString("fortress_tips");
        t_descriptionfortress.text = Singleton<DIC>.Instance.LMan.getString("fortress_description");
        t_fortressmaterial.text = Singleton<DIC>.Instance.LMan.getString("fortress_material");



        // Refreshes listItem, which show_fortressdonation_resource later reads for the stock. The
        // empty callback draws nothing.
        StartCoroutine(get_listItem((status) =>
        {

        }));
        StopCoroutine("get_listItem");


        StartCoroutine(get_fotresslevel((start) =>
        {

            #region level

            // A fortress at level n shows column qta_lv(n+1), so level 2 reads qta_lv3. Levels
            // outside 1 to 4 lead to no show call. Each of the sixteen object ids must be present
            // in _fortresslevel.objects, because the column is read straight from the result of
            // Find.
            if (data.family_fortress_level == 1)
            {
                fo_888.show(_fortresslevel.objects.Find(s => s.object_id == 888).qta_lv2);
                fo_960.show(_fortresslevel.objects.Find(s => s.object_id == 960).qta_lv2);
                fo_961.show(_fortresslevel.objects.Find(s => s.object_id == 961).qta_lv2);
                fo_962.show(_fortresslevel.objects.Find(s => s.object_id == 962).qta_lv2);
                fo_969.show(_fortresslevel.objects.Find(s => s.object_id == 969).qta_lv2);
                fo_970.show(_fortresslevel.objects.Find(s => s.object_id == 970).qta_lv2);
                fo_971.show(_fortresslevel.objects.Find(s => s.object_id == 971).qta_lv2);
                fo_973.show(_fortresslevel.objects.Find(s => s.object_id == 973).qta_lv2);
                fo_977.show(_fortresslevel.objects.Find(s => s.object_id == 977).qta_lv2);
                fo_978.show(_fortresslevel.objects.Find(s => s.object_id == 978).qta_lv2);
                fo_979.show(_fortresslevel.objects.Find(s => s.object_id == 979).qta_lv2);
                fo_1021.show(_fortresslevel.objects.Find(s => s.object_id == 1021).qta_lv2);
                fo_1050.show(_fortresslevel.objects.Find(s => s.object_id == 1050).qta_lv2);
                fo_1051.show(_fortresslevel.objects.Find(s => s.object_id == 1051).qta_lv2);
                fo_1052.show(_fortresslevel.objects.Find(s => s.object_id == 1052).qta_lv2);
                fo_1053.show(_fortresslevel.objects.Find(s => s.object_id == 1053).qta_lv2);

            }
            if (data.family_fortress_level == 2)
            {
                fo_888.show(_fortresslevel.objects.Find(s => s.object_id == 888).qta_lv3);
                fo_960.show(_fortresslevel.objects.Find(s => s.object_id == 960).qta_lv3);
                fo_961.show(_fortresslevel.objects.Find(s => s.object_id == 961).qta_lv3);
                fo_962.show(_fortresslevel.objects.Find(s => s.object_id == 962).qta_lv3);
                fo_969.show(_fortresslevel.objects.Find(s => s.object_id == 969).qta_lv3);
                fo_970.show(_fortresslevel.objects.Find(s => s.object_id == 970).qta_lv3);
                fo_971.show(_fortresslevel.objects.Find(s => s.object_id == 971).qta_lv3);
                fo_973.show(_fortresslevel.objects.Find(s => s.object_id == 973).qta_lv3);
                fo_977.show(_fortresslevel.objects.Find(s => s.object_id == 977).qta_lv3);
                fo_978.show(_fortresslevel.objects.Find(s => s.object_id == 978).qta_lv3);
                fo_979.show(_fortresslevel.objects.Find(s => s.object_id == 979).qta_lv3);
                fo_1021.show(_fortresslevel.objects.Find(s => s.object_id == 1021).qta_lv3);
                fo_1050.show(_fortresslevel.objects.Find(s => s.object_id == 1050).qta_lv3);
                fo_1051.show(_fortresslevel.objects.Find(s => s.object_id == 1051).qta_lv3);
                fo_1052.show(_fortresslevel.objects.Find(s => s.object_id == 1052).qta_lv3);
                fo_1053.show(_fortresslevel.objects.Find(s => s.object_id == 1053).qta_lv3);

            }
            if (data.family_fortress_level == 3)
            {
                fo_888.show(_fortresslevel.objects.Find(s => s.object_id == 888).qta_lv4);
                fo_960.show(_fortresslevel.objects.Find(s => s.object_id == 960).qta_lv4);
                fo_961.show(_fortresslevel.objects.Find(s => s.object_id == 961).qta_lv4);
                fo_962.show(_fortresslevel.objects.Find(s => s.object_id == 962).qta_lv4);
                fo_969.show(_fortresslevel.objects.Find(s => s.object_id == 969).qta_lv4);
                fo_970.show(_fortresslevel.objects.Find(s => s.object_id == 970).qta_lv4);
                fo_971.show(_fortresslevel.objects.Find(s => s.object_id == 971).qta_lv4);
                fo_973.show(_fortresslevel.objects.Find(s => s.object_id == 973).qta_lv4);
                fo_977.show(_fortresslevel.objects.Find(s => s.object_id == 977).qta_lv4);
                fo_978.show(_fortresslevel.objects.Find(s => s.object_id == 978).qta_lv4);
                fo_979.show(_fortresslevel.objects.Find(s => s.object_id == 979).qta_lv4);
                fo_1021.show(_fortresslevel.objects.Find(s => s.object_id == 1021).qta_lv4);
                fo_1050.show(_fortresslevel.objects.Find(s => s.object_id == 1050).qta_lv4);
                fo_1051.show(_fortresslevel.objects.Find(s => s.object_id == 1051).qta_lv4);
                fo_1052.show(_fortresslevel.objects.Find(s => s.object_id == 1052).qta_lv4);
                fo_1053.show(_fortresslevel.objects.Find(s => s.object_id == 1053).qta_lv4);

            }
            if (data.family_fortress_level == 4)
            {
                fo_888.show(_fortresslevel.objects.Find(s => s.object_id == 888).qta_lv5);
                fo_960.show(_fortresslevel.objects.Find(s => s.object_id == 960).qta_lv5);
                fo_961.show(_fortresslevel.objects.Find(s => s.object_id == 961).qta_lv5);
                fo_962.show(_fortresslevel.objects.Find(s => s.object_id == 962).qta_lv5);
                fo_969.show(_fortresslevel.objects.Find(s => s.object_id == 969).qta_lv5);
                fo_970.show(_fortresslevel.objects.Find(s => s.object_id == 970).qta_lv5);
                fo_971.show(_fortresslevel.objects.Find(s => s.object_id == 971).qta_lv5);
                fo_973.show(_fortresslevel.objects.Find(s => s.object_id == 973).qta_lv5);
                fo_977.show(_fortresslevel.objects.Find(s => s.object_id == 977).qta_lv5);
                fo_978.show(_fortresslevel.objects.Find(s => s.object_id == 978).qta_lv5);
                fo_979.show(_fortresslevel.objects.Find(s => s.object_id == 979).qta_lv5);
                fo_1021.show(_fortresslevel.objects.Find(s => s.object_id == 1021).qta_lv5);
                fo_1050.show(_fortresslevel.objects.Find(s => s.object_id == 1050).qta_lv5);
                fo_1051.show(_fortresslevel.objects.Find(s => s.object_id == 1051).qta_lv5);
                fo_1052.show(_fortresslevel.objects.Find(s => s.object_id == 1052).qta_lv5);
                fo_1053.show(_fortresslevel.objects.Find(s => s.object_id == 1053).qta_lv5);

            }

            #endregion



        // The donations are shown once the levels are in: show_doned must run after show.
        StartCoroutine(get_fotressdonation((start) =>
        {
            // Each of the sixteen ids must also be present in _fortressdonations.objects. These
            // calls run only after both the level reply and the donation reply have succeeded.
            fo_888.show_doned(_fortressdonations.objects.Find(s => s.object_id == 888).qta);
            fo_960.show_doned(_fortressdonations.objects.Find(s => s.object_id == 960).qta);
            fo_961.show_doned(_fortressdonations.objects.Find(s => s.object_id == 961).qta);
            fo_962.show_doned(_fortressdonations.objects.Find(s => s.object_id == 962).qta);
            fo_969.show_doned(_fortressdonations.objects.Find(s => s.object_id == 969).qta);
            fo_970.show_doned(_fortressdonations.objects.Find(s => s.object_id == 970).qta);
            fo_971.show_doned(_fortressdonations.objects.Find(s => s.object_id == 971).qta);
            fo_973.show_doned(_fortressdonations.objects.Find(s => s.object_id == 973).qta);
            fo_977.show_doned(_fortressdonations.objects.Find(s => s.object_id == 977).qta);
            fo_978.show_doned(_fortressdonations.objects.Find(s => s.object_id == 978).qta);
            fo_979.show_doned(_fortressdonations.objects.Find(s => s.object_id == 979).qta);
            fo_1021.show_doned(_fortressdonations.objects.Find(s => s.object_id == 1021).qta);
            fo_1050.show_doned(_fortressdonations.objects.Find(s => s.object_id == 1050).qta);
            fo_1051.show_doned(_fortressdonations.objects.Find(s => s.object_id == 1051).qta);
            fo_1052.show_doned(_fortressdonations.objects.Find(s => s.object_id == 1052).qta);
            fo_1053.show_doned(_fortressdonations.objects.Find(s => s.object_id == 1053).qta);
        }));
        StopCoroutine("get_fotressdonation");
        }));
        StopCoroutine("get_fotresslevel");

    }

    public void Close_Fortress()
    {
        UI_Fortress.gameObject.SetActive(false);
    }

    /// <summary>
    /// start is always 1. A successful reply replaces _fortressdonations and calls back.
    /// </summary>
    IEnumerator get_fotressdonation(System.Action<int> callback)
    {
        int start = 1;
        Global globaldata = new Global();

        // family_id and fortress_level come from the logged player's in-game data, not from the
        // map object that Fortress_Show is drawing.
        var pd = new Get_FortressDonation
        {
            family_id = load_interface.PlayerInGameData.PlayeringameInformations.family_id,
            fortress_level = load_interface.PlayerInGameData.PlayeringameInformations.fortress_level
        };

        string serialized = JsonConvert.SerializeObject(pd);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Get_FortressDonations"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    _fortressdonations = JsonConvert.DeserializeObject<FortressDonationList>(request.Response.DataAsText);
                    callback(start);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Opens the donation controls for one material. The stock is read from listItem, which must
    /// already be loaded; Fortress_Show refreshes it.
    /// </summary>
    public void show_fortressdonation_resource(int object_id)
    {
        //Reset Values

        t_stock_resoruce.text = "0";
        s_qta.minValue = 0.0f;
        s_qta.maxValue = 0.0f;
        s_qta.value = 0.0f;

        // The picked id is stored for send_resource_ok, which copies it into item_donation.
        object_id_resource = object_id;
        grp_resource.gameObject.SetActive(true);
        // The caption uses key "obj_" plus the id. The sprite path is the localized text stored
        // under key "i_obj_" plus the id.
        t_description_single_resource.text = Singleton<DIC>.Instance.LMan.getString("obj_" + object_id.ToString());
        i_resource.sprite = Resources.Load<Sprite>(Singleton<DIC>.Instance.LMan.getString("i_obj_" + object_id.ToString()));
        i_resource.preserveAspect = true;
        t_stock_resoruce.text = "0";

        int maxsend = 0;
        // Only the first inventory entry with this object id is used, and its qta becomes the
        // slider maximum. With no entry the maximum stays 0. A stock of 12 shows 0/12.
        if (listItem.List_Item.Find(s => s.object_id == object_id) != null)
        {
            maxsend = listItem.List_Item.Find(s => s.object_id == object_id).qta;
        }

        s_qta.minValue = 0.0f;
        s_qta.maxValue = maxsend;
        s_qta.value = 0.0f;

        t_stock_resoruce.text = s_qta.value.ToString() + "/" + s_qta.maxValue.ToString();

        // With no stock, both the slider and the send button are disabled.
        if (maxsend == 0)
        {
            s_qta.interactable = false;
            b_send.interactable = false;
        }
        else
        {
            s_qta.interactable = true;
            b_send.interactable = true;
        }
    }

    /// <summary>
    /// Slider change handler. It mirrors value and maximum, for example 5/12, and enables send only
    /// when the value is above zero.
    /// </summary>
    public void valueUpdate()
    {
        t_stock_resoruce.text = s_qta.value.ToString() + "/" + s_qta.maxValue.ToString();

        if (s_qta.value > 0.0f)
        {
            b_send.interactable = true;
        }
        else
        {
            b_send.interactable = false;
        }
    }

    /// <summary>
    /// Shows the confirmation only. Nothing is sent until send_resource_ok.
    /// </summary>
    public void send_resource()
    {
        p_confirm_resource.gameObject.SetActive(true);
        t_confirm_resource.text = Singleton<DIC>.Instance.LMan.getString("fortress_confirm_resource");
    }

    /// <summary>
    /// Confirms a donation of the picked material.
    /// </summary>
    public void send_resource_ok()
    {
        item_donation.object_id = object_id_resource;
        item_donation.player_id = load_interface.PlayerInGameData.PlayeringameInformations.player_id;
        // The slider value is cast to int, which cuts off the fraction, so 4.7 sends 4.
        // item_donation is filled before Send_Donation starts, because the coroutine serializes it
        // directly.
        item_donation.qta = (int)s_qta.value;

        // On success, Fortress_Show redraws the fortress from _original_city_id, which fetches
        // inventory, levels and donations again. The confirmation and the controls are then
        // closed.
        StartCoroutine(Send_Donation((status) =>
        {
            if (status != 0)
            {
                Fortress_Show(_original_city_id);
                p_confirm_resource.gameObject.SetActive(false);
                grp_resource.gameObject.SetActive(false);
            }
        }));
        StopCoroutine("Send_Donation");
    }

    /// <summary>
    /// Posts item_donation as it is. Only the success status of the reply is used.
    /// </summary>
    IEnumerator Send_Donation(System.Action<int> callback)
    {

        int doned = 0;
        Global globaldata = new Global();

        string serialized = JsonConvert.SerializeObject(item_donation);
        HTTPRequest request = new HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/Put_FortressDonations"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);

        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }

    }

    /// <summary>
    /// Closes the confirmation without sending. The picked material and slider value stay as they
    /// were.
    /// </summary>
    public void send_resource_no()
    {
        p_confirm_resource.gameObject.SetActive(false);
    }

    //Close session

    public void Close()
    {
        // Closes every panel this class opens. The Update_Auction invoke is cancelled first, so a
        // pending refresh cannot reopen the auction house.
        CancelInvoke("Update_Auction");

        // Each container is looked up by name only while its panel field is active, because
        // GameObject.Find skips inactive objects.
        if (p_background_details.activeInHierarchy)
        {
            foreach (Transform child in GameObject.Find("p_background_details").transform)
            {
                Destroy(child.gameObject);
            }
        }
        if (p_inventory.activeInHierarchy)
        {
            p_inventory.gameObject.SetActive(false);
        }

        // The auction rows are removed the same way as the inventory rows above, and then the
        // auction house panel is hidden.
        if (p_background_auction.activeInHierarchy)
        {
            foreach (Transform child in GameObject.Find("p_background_auction").transform)
            {
                Destroy(child.gameObject);
            }
        }
        if (p_auction_house.activeInHierarchy)
        {
            p_auction_house.gameObject.SetActive(false);
        }

        // Rows whose originaldata.readed is 0 are counted before each row is destroyed. Destroy
        // only takes effect at the end of the frame, so reading each row first is fine.
        if (p_message_details.activeInHierarchy)
        {
            int unread = 0;
            foreach (Transform child in GameObject.Find("p_background_messages").transform)
            {

                Message_Controller li = child.gameObject.GetComponent<Message_Controller>();
                if (li.originaldata.readed == 0)
                    unread++;

                Destroy(child.gameObject);
            }
            // The unread total goes to Robot.Instance().showMessage. With 2 unread rows out of 5,
            // it passes 2.
            Robot.Instance().showMessage(unread);
        }

        // The message panel is hidden last, after its rows have been counted and destroyed.
        if (p_message.activeInHierarchy)
        {
            p_message.gameObject.SetActive(false);
        }
    }
}
