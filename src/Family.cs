/*
 * Drives the start-of-game choice of emblem, family, starting city and player name. Family_Fase
 * fills the screen with one button per emblem sprite and, once the server list arrives, one button
 * per family. Those buttons call back into Emblem_Selected and GoCity, which record g_emblem,
 * g_family_id and g_city_id. check runs after each choice and every frame from Update, and enables
 * saving only when all four choices are made. SaveFamily then posts them to the server and, on
 * success, updates the locally saved player record and finishes login.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using BestHTTP;
using Newtonsoft.Json;

public class Family : MonoBehaviour {

    /// <summary>
    /// Cached instance returned by Instance, filled on first use by a scene search.
    /// </summary>
    private static Family family;

    public GameObject p_fase1;
    public GameObject p_fase2;
    public GameObject p_fase3;
    
    public GameObject p_emblem;
    public GameObject p_family;
    public GameObject p_cities;

    public FamilyList familyList = new FamilyList();

    public Text t_fase_1;
    public Text t_name_ch;
    public Text t_emblem_ch;
    public Text t_name;
    public InputField i_field_name;

    public Text t_family_ch;
    public Text t_city_ch;

    public int g_family_id = 0;
    public int g_city_id = 0;
    public string g_emblem;

    public GameObject family_prefab;
    public GameObject emblem_prefab;

    public Text t_emblem_scelto;
    public Text t_emblem_noscelto;
    public Image emblem_scelto;
    public Text t_family_scelto;
    public Text t_family_description;
    public Text t_family_noscelto;
    public Text t_family_name;
    public Image family_scelto;
    public Text t_city_scelto;
    public Image city_scelto;

    public Button btn_save_ui;
    public Image i_start;
    public GameObject ui_family;

    /// <summary>
    /// Returns the cached component and searches the scene only while the cache is empty; if no
    /// Family is active it logs an error and returns null.
    /// </summary>
    public static Family Instance()
	{
		if(!family)
		{
			family = FindObjectOfType(typeof(Family)) as Family;
			if (!family)
				Debug.LogError("There needs to be one active Player script on a GameObject in your scene.");
		}
		return family;
	}



    /// <summary>
    /// Always returns 0; the value carries no result.
    /// </summary>
    public int StartPhase(){
        ui_family.SetActive(true);
        Family_Fase();
        return 0;
    }

    public void Family_Fase(){
        t_fase_1.text = DIC.Instance.LMan.getString("fase_1");
        t_emblem_ch.text = DIC.Instance.LMan.getString("emblem_ch");
        t_emblem_scelto.text = DIC.Instance.LMan.getString("emblem_taked");
        t_family_description.text = DIC.Instance.LMan.getString("family_ch");
        t_family_scelto.text = DIC.Instance.LMan.getString("family_taked");
        t_city_scelto.text = DIC.Instance.LMan.getString("city_start");
        //emblem
        UnityEngine.Object[] emblem =Resources.LoadAll("emblem/",typeof(Sprite)); 
        // One emblem button is made per sprite under the emblem folder, each starting unselected;
        // the buttons report a pick through Emblem_Selected.
        foreach (UnityEngine.Object emb in emblem ){
            GameObject prefab_em;
            Emblem_Controller controller_em;
            prefab_em = Instantiate(emblem_prefab);
            controller_em = prefab_em.GetComponent<Emblem_Controller>();
            controller_em.Init(emb);
            controller_em.NoSelect();
        }
        // Until an emblem is picked, the placeholder text shows instead of the chosen image;
        // Emblem_Selected swaps them on the first pick.
        emblem_scelto.gameObject.SetActive(false);
        t_emblem_noscelto.gameObject.SetActive(true);

        //family
        family_scelto.gameObject.SetActive(false);
        t_family_name.gameObject.SetActive(false);
        t_family_scelto.gameObject.SetActive(true);
        t_family_noscelto.gameObject.SetActive(true);
        city_scelto.gameObject.SetActive(false);

        // Family buttons are built only when the callback runs with a nonzero status, which needs
        // a successful reply. GoTakeFamily_try never calls back on failed, aborted or timed-out
        // requests, so the family list then stays empty.
        StartCoroutine(GoTakeFamily_try((status) =>
        {
            if(status!=0)
            {
                foreach (FamilyData data in familyList.FamilyData)
                {
                    GameObject prefab;
                    Family_Controller controller;
                    prefab = Instantiate(family_prefab);
                    controller = prefab.GetComponent<Family_Controller>();
                    // A prefab without Family_Controller stops the loop, so families after it get
                    // no button.
                    if (controller == null)
                    {
                        Debug.LogError("Family Controller errore");
                        return;
                    }
                    controller.Init(data);
                }
            }
        }));
        // Runs before the family request returns; with no family or city chosen yet, this leaves
        // saving disabled.
        check();

    }

    /// <summary>
    /// Called by a family button; shows that family's image and name, then picks its first listed
    /// city as the starting city.
    /// </summary>
    public void GoCity(FamilyData data){
        
        //sceglie la famiglia
        family_scelto.sprite = Resources.Load<Sprite>("emblem_custom/" + data.family_image);
        t_family_name.text = data.family_name;
        // The placeholder text is active only before the first choice, so this swap happens once;
        // later picks just change the sprite and name.
        if(t_family_noscelto.gameObject.activeInHierarchy){
            t_family_noscelto.gameObject.SetActive(false);
            family_scelto.gameObject.SetActive(true);
            t_family_name.gameObject.SetActive(true);
        }
        g_family_id = data.family_id;
        int fid = data.family_id;
        //sceglie la città
        foreach (FamilyData data_c in familyList.FamilyData)
        {
            // The city comes from familyList, not from the passed data, and only Cities[0] is
            // used. A family with an empty Cities list throws here, and with no matching id
            // g_city_id keeps its previous value.
            if(data_c.family_id==fid){
                FamilyInCities city =  data_c.Cities[0];
                city_scelto.sprite = Resources.Load<Sprite>("object/" + city.city_image);
                t_city_scelto.text =DIC.Instance.LMan.getString("city_start")+ " " + city.city_description;
                city_scelto.gameObject.SetActive(true);
                g_city_id = city.city_id;
            }
        }
        check();
    }

    /// <summary>
    /// Hides the choice panel at once; the logged player record is updated and saved locally only
    /// after the server accepts the save, else the panel shows again for another try.
    /// </summary>
    public void SaveFamily(){
        p_fase1.SetActive(false);
        StartCoroutine(GoFamilySave_try((status) =>
        {
            if(status!=0)
            {
                load_interface.PlayerLogged.family_id = g_family_id;
                load_interface.Instance.SaveData(load_interface.PlayerLogged);
                load_interface.Instance.login_ok();
            }
            else p_fase1.SetActive(true);
        }));
    }

   /// <summary>
   /// Sends the player's choices as one JSON string in the url-encoded form field "request" to the
   /// FamilySave endpoint, and calls back exactly once at the end with 1 or 0.
   /// </summary>
   private IEnumerator GoFamilySave_try(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        string serialized;
        WriteFamily requestobBJ = new WriteFamily();
        requestobBJ.player_id = load_interface.PlayerLogged.player_id;
        requestobBJ.family_id = g_family_id;
        requestobBJ.city_id = g_city_id;
        requestobBJ.player_emblem = g_emblem;
        // The name is read from the input field at send time, not stored on change.
        requestobBJ.player_name = i_field_name.text;
        serialized = JsonConvert.SerializeObject(requestobBJ);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/FamilySave"),HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        // Waits here until the request ends, then branches on its final state.
        yield return StartCoroutine(request);
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // Only a successful HTTP status can give 1; a server error, network error, abort or
                // timeout gives the callback 0.
                if (request.Response.IsSuccess)
                {
                    // Any non-null body counts as success; its content is not read.
                    if(request.Response.DataAsText!=null){
                        doned = 1;
                    }
                }
                else
                {
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                        request.Response.StatusCode,
                        request.Response.Message,
                        request.Response.DataAsText));
                }
                break;

            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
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
        callback(doned);

    }


   /// <summary>
   /// Fetches the family list for the current language and replaces familyList with the reply
   /// before calling back.
   /// </summary>
   private IEnumerator GoTakeFamily_try(System.Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        string serialized;
        GetFamily requestobBJ = new GetFamily();
        requestobBJ.language_id = DIC.Instance.language_id;
        serialized = JsonConvert.SerializeObject(requestobBJ);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_Family"),HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            // The request finished without any problem.
            case HTTPRequestStates.Finished:
                // The callback is called only inside this branch, with 1 for a non-null body and 0
                // otherwise; every other outcome just logs and never calls back.
                if (request.Response.IsSuccess)
                {
                    if(request.Response.DataAsText!=null){
                        // Replaces the whole list, so GoCity searches only the latest reply.
                        familyList = JsonConvert.DeserializeObject<FamilyList>(request.Response.DataAsText);
                        doned = 1;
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

            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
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
    /// Runs every frame: shows the name length against 50, so a 12-letter name gives "12/50". It
    /// then re-checks so the save button follows typing.
    /// </summary>
    public void Update()
    {
       t_name.text = i_field_name.text.Length.ToString()+"/50";
        check();
    }

    /// <summary>
    /// Called by an emblem button with the sprite name; the same name is sent as player_emblem on
    /// save.
    /// </summary>
    public void Emblem_Selected(string emblem){
        g_emblem = emblem;
        emblem_scelto.sprite = Resources.Load<Sprite>("emblem/" + emblem);
        if(t_emblem_noscelto.gameObject.activeInHierarchy){
            t_emblem_noscelto.gameObject.SetActive(false);
            emblem_scelto.gameObject.SetActive(true);
        }
        check();
    }
    private void check(){
        // Ids of 0 mean no choice yet; all four conditions must hold for the start image and save
        // button to turn on.
        if(g_emblem.Length>0 && i_field_name.text.Length>0 && g_family_id>0 && g_city_id>0){
            i_start.gameObject.SetActive(true);
            btn_save_ui.interactable = true;
        }else{
            i_start.gameObject.SetActive(false);
            btn_save_ui.interactable = false;
        }
    }
}
