/*
 * Builds and runs the main map screen. MapCreate binds each server map object to a scene object
 * named "obj_NNNN". ShowBase then centres the map on the player's home city, first checking with
 * the server that the city still belongs to the player's family and otherwise falling back to the
 * in-game city. It also handles the quit confirmation, music toggle, loading overlay and event
 * markers. Environment_City is a plain record of player, city, type and money.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Newtonsoft.Json;
using simple;

public class GameController : Singleton<GameController> {

    public GameObject p_confirm_quit;
    public Button p_cq_ok;
    public Button p_cq_no;
    public Text t_cq_text ;

    public GameObject buttonPrefab;
    public GameObject map;

    public InfoPanelController infoPanelController;

    public InMap  mapData;
    public int number = 1;
    public GameObject s_map;
    public float x,y;
    public int music = 1;
    public AudioSource loop;
    public Image b_music;
    public GameObject city_prefab;
    public Text t_loader_note;
    public GetDataRowState _getdatarowstate;
    public GameObject p_loader;
    public Text t_loader;
    public Animation a_loader;
    public bool b_loader = false;
    public GameObject eventPrefab;
    public int event_number = 0;

    /// <summary>
    /// Position built from the public x and y fields.
    /// </summary>
    public Vector2 eventPosition {
        get {
            return new Vector2(x,y);
        }
    }

    /// <summary>
    /// Resets the map scroll to the origin and hides the info panel before binding the new data.
    /// </summary>
    public void MapCreate(InMap objects)
    {
        t_loader_note.gameObject.SetActive(true);
        s_map.SetActive(true);
        RectTransform map_ct = map.GetComponent<RectTransform>();
        map_ct.anchoredPosition = new Vector3(0f, 0f, 0f);
        infoPanelController.Hide();
        mapData = objects;

		// city_number counts from 1, so the first object binds to "obj_0001", the second to "obj_0002", and
		// so on; there must be at least as many such objects as entries.
		int city_number = 0;
        InMapObject[] arrObj = mapData.ObjectInMap.ToArray();
		foreach(InMapObject vo in arrObj)
		{
            city_number++;
            // CityStart runs to its first yield inside StartCoroutine, so each city is bound and
            // the progress text updated before the loop moves on. For example, the 3rd of 12
            // objects shows 300/12 = "25%".
            StartCoroutine(CityStart(city_number, vo, (status_) =>
            {
                if (status_ != 0)
                {
                    t_loader_note.text = ((100 * city_number) / arrObj.Length).ToString() + "%";
                }

            }));
            StopCoroutine("CityStart");
        }

        // Runs only after every object has been bound; then missions, the robot updater and the
        // chat connection start.
        ShowBase();
        Missions.Instance().ReloadCity();
        Robot.Instance().Start_Update();
        ChatSocketIO.Instance().OpenConnection();

    }


    /// <summary>
    /// Binds one map object to its scene button, passing the localized population labels, and
    /// reports 1 before yielding.
    /// </summary>
    private IEnumerator CityStart(int city_number, InMapObject vo, System.Action<int> callback)
    {
        string population = DIC.Instance.LMan.getString("show_city_population");
        string noble = DIC.Instance.LMan.getString("population_noble");

        GameObject city;

        // Padding "0000"+city_number and keeping four characters turns 7 into "0007"; above 9999 only the
        // last four digits remain.
        city = GameObject.Find("obj_"+Right("0000"+city_number.ToString(),4));
        CityMap_Controller btnController = city.GetComponent<CityMap_Controller>();
        btnController.Init(vo, 1, population, noble);
        callback(1);
        yield return null;

    }

    public void MapMoved()
    {
    }

    /// <summary>
    /// Returns the last numberCharacters characters; original must be at least that long or
    /// Substring throws.
    /// </summary>
    public static string Right( string original, int numberCharacters)
    {
        return original.Substring(original.Length - numberCharacters);
    }

    public void ShowInfoPanel(CityMap_Controller btnController)
    {
        // Opens the info panel at the button's world position with the data it was bound to.
        infoPanelController.Show(btnController.transform.position, btnController.original_data);
    }

    /// <summary>
    /// Chooses the home city and scrolls the map to it. The lookup here uses the plain id, so city
    /// 7 finds "obj_7", not the padded "obj_0007".
    /// </summary>
    public void ShowBase(){
        
        int city_id = 0;
        load_interface.Instance.CleanPanel();

        // A city_id of 0 in the login record means no home is stored, so the in-game city is
        // copied in and saved without asking the server.
        if (load_interface.PlayerLogged.city_id == 0)
        {
            load_interface.PlayerLogged.city_id = load_interface.PlayerInGameData.PlayeringameInformations.city_id;
            load_interface.PlayerLogged.city_name = load_interface.PlayerInGameData.PlayeringameInformations.city_name;
            load_interface.PlayerLogged.city_x = load_interface.PlayerInGameData.PlayeringameInformations.city_x;
            load_interface.PlayerLogged.city_y = load_interface.PlayerInGameData.PlayeringameInformations.city_y;
            load_interface.Instance.SaveData(load_interface.PlayerLogged);

            city_id = load_interface.PlayerInGameData.PlayeringameInformations.city_id;

            ScrollRect s_ct = s_map.GetComponent<ScrollRect>();
            RectTransform map_ct = map.GetComponent<RectTransform>();
            GameObject obj_city = GameObject.Find("obj_" + city_id);
            if (obj_city != null)
            {
                RectTransform ct_t = obj_city.GetComponent<RectTransform>();
                // Sets the map offset to the vector from the city to the map in scroll-view space,
                // bringing the city into view; with no such object the offset is left unchanged.
                map_ct.anchoredPosition = (Vector2)s_ct.transform.InverseTransformPoint(map_ct.position) - (Vector2)s_ct.transform.InverseTransformPoint(ct_t.position);
            }

            
        }else{

            StartCoroutine(_GetStateCity((_status) =>
            {
                // The stored city is kept only if the server still lists the player's family as
                // its owner; otherwise the in-game city replaces it and is saved.
                if (_status != 0)
                {
                    if (_getdatarowstate.propertyfamily_id == load_interface.PlayerLogged.family_id)
                    {
                        city_id = load_interface.PlayerLogged.city_id;
                    }else{
                        city_id = load_interface.PlayerInGameData.PlayeringameInformations.city_id;
                        load_interface.PlayerLogged.city_id = load_interface.PlayerInGameData.PlayeringameInformations.city_id;
                        load_interface.PlayerLogged.city_name = load_interface.PlayerInGameData.PlayeringameInformations.city_name;
                        load_interface.PlayerLogged.city_x = load_interface.PlayerInGameData.PlayeringameInformations.city_x;
                        load_interface.PlayerLogged.city_y = load_interface.PlayerInGameData.PlayeringameInformations.city_y;
                        load_interface.Instance.SaveData(load_interface.PlayerLogged);

                    }
                }
                // If the reply had no body, the status is 0, city_id stays 0 and the lookup is for
                // "obj_0". Failed requests never call back, so the map is not moved.
                ScrollRect s_ct = s_map.GetComponent<ScrollRect>();
                RectTransform map_ct = map.GetComponent<RectTransform>();
                GameObject obj_city = GameObject.Find("obj_" + city_id);
                if (obj_city != null)
                {
                    RectTransform ct_t = obj_city.GetComponent<RectTransform>();
                    map_ct.anchoredPosition = (Vector2)s_ct.transform.InverseTransformPoint(map_ct.position) - (Vector2)s_ct.transform.InverseTransformPoint(ct_t.position);
                }

            }));
            StopCoroutine("_GetStateCity");

        }
    }


    /// <summary>
    /// Asks the server about the map cell at the stored home coordinates and keeps the reply in
    /// _getdatarowstate for ShowBase.
    /// </summary>
    private IEnumerator _GetStateCity(System.Action<int> callback)
	{
		int _doned = 0 ;
        Global _globaldata = new Global();
        string serialized;
		DataRowState requestobBJ = new DataRowState();
		requestobBJ.x = load_interface.PlayerLogged.city_x;
		requestobBJ.y = load_interface.PlayerLogged.city_y;
        requestobBJ.player_id = load_interface.PlayerLogged.player_id;
        serialized = JsonConvert.SerializeObject(requestobBJ);
		HTTPRequest request_ = new HTTPRequest(new Uri(_globaldata.http_path_v2+"/GetInDataMap"),HTTPMethods.Post);
		request_.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request_.AddField("request",serialized);
		request_.Send();
        yield return StartCoroutine(request_);
        switch (request_.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                if (request_.Response.IsSuccess)
                {
                    if (request_.Response.DataAsText != null)
                    {
                        _getdatarowstate = JsonConvert.DeserializeObject<GetDataRowState>(request_.Response.DataAsText);
                        _doned = 1;
                    }
                    // As in the other requests, the callback runs only on a successful HTTP
                    // status.
                    callback(_doned);
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request_.Response.StatusCode,
                        request_.Response.Message,
                        request_.Response.DataAsText));
                }
                break;

            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request_.Exception != null ? (request_.Exception.Message + "\n" + request_.Exception.StackTrace) : "No Exception"));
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
    /// Only shows the confirmation; quit or noquit ends it.
    /// </summary>
    public void disconnect()
    {
        string _msg = DIC.Instance.LMan.getString("quit_destroy");

        p_confirm_quit.SetActive(true);
        t_cq_text.text = _msg;

    }

    

    public void quit()
    {
        // Setting player_id to 0 marks nobody as logged in, and the record is written to
        // savedData.p4 before the application closes.
        load_interface.PlayerLogged.player_id = 0;
        string serialized;
        serialized = JsonConvert.SerializeObject(load_interface.PlayerLogged);
        IOComponent savedData = IORoot.findIO("savedData.p4");
        savedData.writeString(serialized);
        Application.Quit();
    }

    public void noquit()
    {
        p_confirm_quit.SetActive(false);
    }

    public void change_music()
    {
        // Any value other than 1 counts as off, so the toggle then turns music on.
        if (music == 1)
        {
            music = 0;
            loop.Stop();
            b_music.sprite = Resources.Load<Sprite>("button/music_off");
        }else{
            music = 1;
            loop.Play();
            b_music.sprite = Resources.Load<Sprite>("button/music_on");
        }
    }

    public void ShowLoader(string message)
    {
        t_loader.text = message;
        p_loader.SetActive(true);
        // Repeated calls update the text without restarting the animation.
        if(!a_loader.isPlaying){
            a_loader.Play();
        }
    }
    public void HiddenLoader()
    {
        p_loader.SetActive(false);
        a_loader.Stop();
    }

    public void ShowEvent(int x, int y, int type)
    {
        // Incremented before use, so the first event gets number 1.
        event_number = event_number +1;
        Vector2 ev = new Vector2(x, y);
        GameObject prefab = Instantiate(eventPrefab);
        Event_Control event_c = prefab.GetComponent<Event_Control>();
        event_c.init(ev, type, event_number);

    }


}

public class Environment_City
{
    public int player_id;
    public int city_id;
    public int type;
    public int money;
}
