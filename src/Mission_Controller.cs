/*
 * Drives one mission card in a scroll list. Init takes a CityInQuest, parents the card under
 * p_missions_content, fills in the text, sprites and reward amounts, and picks a layout by
 * type_id. For type 0 and type 2 missions it fetches the player's armed forces or inventory
 * through a BestHTTP coroutine. The callback then colors each requirement green or red and enables
 * the accept button when every shown requirement is met and time remains. Update counts the timer
 * down each frame, and show_time writes it as hh:mm:ss and disables accept once it goes negative.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;
using BestHTTP;

/// <summary>
/// One mission offer as Init reads it: end_start is the deadline the countdown runs toward, type_id
/// picks the layout, and accepted equal to 1 shows the accepted overlay.
/// </summary>
[Serializable]
public class CityInQuest
{
	public string mission_uid;
	public int modequest;
	public int city_id;
	public string city_name;
	public string city_image;
	public int type_id;
	public DateTime date_start;
	public DateTime end_start;
	public int accepted;
	public int state;
	public string face;
	public string quest_giver;
	public int reputation_family;
	public int reputation_in_family;
	public int reward_money;
	/// <summary>
	/// Values 1 to 5 each select an item sprite in Init; any other value leaves i_item unchanged.
	/// </summary>
	public int obj_sabotage;
	/// <summary>
	/// Init reads this only for type_id 3, where it dereferences it, so a type 3 mission needs a
	/// non-null target.
	/// </summary>
	public MissionTarget target;
	/// <summary>
	/// Init shows at most the first four entries, each sprite loaded from armedforces/ plus its
	/// image.
	/// </summary>
	public List<MissionForceType> ForceType = new List<MissionForceType>();
	/// <summary>
	/// Type 2 missions read entry 0 unconditionally and entry 1 only when the list has exactly two
	/// items; image is used as a full Resources path.
	/// </summary>
	public List<MissionResourceType> ResourceType = new List<MissionResourceType>();
}


[Serializable]
public class List_CityInQuest
{
	public List<CityInQuest> City = new List<CityInQuest> ();
}

[Serializable]
public class MissionType
{
	public int type_id;
}

[Serializable]
public class MissionForceType
{
	public int profession_id;
	public string image;
	public int qta;
}

[Serializable]
public class MissionResourceType
{
	public int object_id;
	public string image;
	public int qta;
}

[Serializable]
public class MissionTarget
{
	public string name;
	public string age;
	public string face;
	/// <summary>
	/// Drawn as red stars on i1 to i5, one per level; see Init.
	/// </summary>
	public int pericolosity;
	public int possibility;
}

[Serializable]
public class CityOnMap
{
	public int object_id;
	public int size;
	public int timetoretake;
	public int propertyplayerfamily_id;
	public string city_name;
	public string city_image;
	public Vector2 position;
}

[Serializable]
public class List_ofCityonMap{
	public List<CityOnMap> City = new List<CityOnMap>();
}


public class Mission_Controller : MonoBehaviour
{
	public CityInQuest _city { get; private set; }

	public GameObject panel;
	public CityInQuest _original_city;

	public Image i_face;
	public Text t_name;

	public Text t_description_mission;
	public Text t_description_reward;
	public Text t_description_force;
	public Text t_description_accept;

	public Text t_oro;
	public Text t_argento;
	public Text t_bronzo;
	public Text t_family_point;
	public Text t_personal_point;
	public Image i_family;
	public Image i_emblem;

	public Image i_force1;
	public Text t_force1;

	public Image i_force2;
	public Text t_force2;

	public Image i_force3;
	public Text t_force3;

	public Image i_force4;
	public Text t_force4;

	//panel mission of revenge
	public Text t_name_target;
	public Image i_target;
	public Text t_age_target;

	public Text t_description_pericolisity;
	public Image i1;
	public Image i2;
	public Image i3;
	public Image i4;
	public Image i5;

	public Text t_possibility;

	public Text t_time;
	public GameObject p_time;
	public Button b_accept;
	public GameObject p_accepted;

	public Text t_missions_description_accepeted;


	/// <summary>
	/// Filled by force_player when its request succeeds. CheckArmedForce reads it and raises
	/// qta_in_use on matching entries, so reservations add up across the requirements checked for
	/// this card.
	/// </summary>
	Npc_Force_player_List forcePlayer;
	/// <summary>
	/// Filled by inventory_player on success and read by CheckInventoryResource.
	/// </summary>
	List_Item_Stock listItem;

	public int language_id = 1;
	public string delivery = string.Empty;

	private Global globaldata = new Global();
	//panel mission of sabotage
	public Image i_item;

	/// <summary>
	/// Seconds left, counted down in Update. timerMax keeps the starting value and only acts as the
	/// switch that lets the countdown run.
	/// </summary>
	public float timer;
	public float timerMax;
	/// <summary>
	/// Count of satisfied resource requirements, reset at the start of GetInventoryPlayer.
	/// </summary>
	public int state;

	public GameObject panel_type3;
	public GameObject panel_type02;

	void Update(){
		// A deadline already past at Init gives timerMax of zero or less, so the countdown never
		// starts.
		if(   timerMax > 0){
			timer -= Time.deltaTime; // Time.deltaTime is the completion time in seconds since the last frame 
			// Convert.ToInt32 on a float rounds to the nearest integer with ties to even, so 2.5
			// shows as 2 and 3.5 as 4.
			show_time( Convert.ToInt32(timer)  );  
		}
	}

	void show_time(int seconds){

		// 3725 seconds formats as 01:02:05. Hours is the hour within a day, so 90000 seconds (25
		// hours) shows as 01:00:00.
		TimeSpan t = TimeSpan.FromSeconds( seconds );
		// Once negative, the label keeps the last value written and only the button changes.
		if(seconds<0) { b_accept.interactable =false;  }
		else {
			string answer = string.Format("{0:D2}:{1:D2}:{2:D2}", t.Hours, t.Minutes, t.Seconds);

			t_time.text = answer;
		}
	}

	public void Init(CityInQuest _data){

		_original_city = _data;

		DateTime now = DateTime.Now;

		// Local clock time compared directly with end_start; no time zone conversion happens here.
		double seconds_remained = (_data.end_start - now).TotalSeconds;
		print("tempo rimanente: "+ seconds_remained);

		show_time(Convert.ToInt32( seconds_remained ) );

		// Rounded to whole seconds, so 59.6 becomes 60.
		timerMax = Convert.ToInt32( seconds_remained );
		timer = timerMax;

		gameObject.name = "mission_" + _data.city_id;

		GameObject container = GameObject.Find("p_missions_content");
		// Requires an object named p_missions_content in the scene, otherwise container is null and
		// this throws.
		gameObject.transform.SetParent( container.transform );
		// After parenting, the card is pushed to z 100 and its scale reset, so the parent's scale
		// does not resize it.
		gameObject.transform.position = new Vector3( gameObject.transform.position.x , gameObject.transform.position.y , 100 );
		gameObject.transform.localScale = new Vector3( 1 , 1 , 1 );

		i_face.sprite = Resources.Load<Sprite>("face/"+_data.face);
		t_name.text = _data.quest_giver;

		t_description_reward.text = Singleton<DIC>.Instance.LMan.getString ("t_missions_description_rewards");
		t_description_accept.text = Singleton<DIC>.Instance.LMan.getString ("t_missions_description_accept");
		t_missions_description_accepeted.text = Singleton<DIC>.Instance.LMan.getString ("t_missions_description_accepeted");

		i_force1.gameObject.SetActive(false);
		i_force2.gameObject.SetActive(false);
		i_force3.gameObject.SetActive(false);
		i_force4.gameObject.SetActive(false);

		// Each type_id branch is independent. A value outside 0, 1, 2, 3 and 5 gets only the
		// shared header, reward and emblem setup below.
		if(_data.type_id == 0 ){
			panel_type02.gameObject.SetActive(true);
			t_description_mission.text =  Singleton<DIC>.Instance.LMan.getString ("t_quest_0_0");
			t_description_force.text = Singleton<DIC>.Instance.LMan.getString ("t_missions_description_force");
			t_description_force.gameObject.SetActive(true);
			// For type 0 the accept button is set later, from the callback, once the server
			// answers.
			GetArmedForce(_data);
		}

		if(_data.type_id == 1 ){
			t_name_target.gameObject.SetActive(false);
			t_description_mission.text =  Singleton<DIC>.Instance.LMan.getString ("t_quest_1_0");
			t_description_force.gameObject.SetActive(false);
			b_accept.interactable = timer >= 0; // a quest whose time is past stays disabled
		}

		if(_data.type_id == 2 ){
			panel_type02.gameObject.SetActive(true);
			t_name_target.gameObject.SetActive(false);
			t_description_mission.text =  Singleton<DIC>.Instance.LMan.getString ("t_quest_2_0");
			t_description_force.text =  Singleton<DIC>.Instance.LMan.getString ("t_missions_description_consumable");
			t_description_force.gameObject.SetActive(true);
			GetInventoryPlayer(_data);
		}

		if(_data.type_id == 3 ){
			panel_type3.gameObject.SetActive(true);
			t_name_target.gameObject.SetActive(true);
			t_description_mission.text =  Singleton<DIC>.Instance.LMan.getString ("t_quest_3_0");
			t_description_force.gameObject.SetActive(false);
			t_name_target.text = _data.target.name;
			t_age_target.text =  _data.target.age+" "+Singleton<DIC>.Instance.LMan.getString("t_age_description");
			t_description_pericolisity.text = Singleton<DIC>.Instance.LMan.getString ("t_missions_pericolosity");
			i_target.sprite = Resources.Load<Sprite>("face/"+_data.target.face);
			t_possibility.text = _data.target.possibility.ToString() +"% ";
			// Each threshold turns one more star red, so pericolosity 3 colors i1, i2 and i3 and
			// leaves i4 and i5 with their prefab sprite.
			if( _data.target.pericolosity >= 1) { i1.sprite = Resources.Load<Sprite>("image/stella_rossa"); }
			if( _data.target.pericolosity >= 2) { i2.sprite = Resources.Load<Sprite>("image/stella_rossa"); }
			if( _data.target.pericolosity >= 3) { i3.sprite = Resources.Load<Sprite>("image/stella_rossa"); }
			if( _data.target.pericolosity >= 4) { i4.sprite = Resources.Load<Sprite>("image/stella_rossa"); }
			if( _data.target.pericolosity == 5 ) { i5.sprite = Resources.Load<Sprite>("image/stella_rossa"); }
			b_accept.interactable = timer >= 0;
		}

		if(_data.type_id == 5){
			t_name_target.gameObject.SetActive(false);
			t_description_force.gameObject.SetActive(false);
		}

		// Both emblems come from the logged-in player's data, not from the mission.
		i_family.sprite = Resources.Load<Sprite>("emblem_custom/"+load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
		i_emblem.sprite = Resources.Load<Sprite>("emblem/"+load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png",string.Empty));

		PlayerMoney money = new PlayerMoney ();
		money = MoneyConverter.conversion (_data.reward_money);

		t_oro.text = money.gold.ToString();
		t_argento.text = money.silver.ToString();
		t_bronzo.text = money.bronze.ToString();
		t_family_point.text = _data.reputation_family.ToString();
		t_personal_point.text = _data.reputation_in_family.ToString();

		if(_data.obj_sabotage == 1){ i_item.sprite = Resources.Load<Sprite>("stores/detail/oggetti casse-ampolle10"); }
		if(_data.obj_sabotage == 2){ i_item.sprite = Resources.Load<Sprite>("stores/detail/oggetti casse-ampolle11"); }
		if(_data.obj_sabotage == 3){ i_item.sprite = Resources.Load<Sprite>("stores/detail/oggetti casse-ampolle12"); }
		if(_data.obj_sabotage == 4){ i_item.sprite = Resources.Load<Sprite>("stores/detail/oggetti casse-ampolle13"); }
		if(_data.obj_sabotage == 5){ i_item.sprite = Resources.Load<Sprite>("stores/detail/oggetti casse-ampolle14"); }

		// Any other value leaves the overlay in whatever state the prefab has.
		if(_data.accepted == 1){
			p_accepted.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Starts force_player, whose callback runs after the response arrives and fills up to four
	/// force slots. state counts the slots the player can cover, and accept is enabled when that
	/// count equals the number of ForceType entries and time has not run out.
	/// </summary>
	public int GetArmedForce(CityInQuest _data){
		int state = 0;

		// force_player calls back with 1 only on a successful response; on any other outcome it
		// only logs, and the slots stay hidden.
		StartCoroutine(force_player((int status) => {
			if (status != 0) {
				if( _data.ForceType.Count >= 1 ) {
					i_force1.gameObject.SetActive(true);
					i_force1.sprite = Resources.Load<Sprite>("armedforces/"+_data.ForceType[0].image);
					t_force1.text = _data.ForceType[0].qta.ToString();

					// Each slot reserves its quantity, so two slots with the same profession_id
					// must fit together. With 10 free and needs of 6 and 6, the first turns green
					// and the second red.
					int check = CheckArmedForce( _data.ForceType[0].profession_id , _data.ForceType[0].qta);
					if(check == 1) {
						// Green marks a covered requirement, red an uncovered one.
						t_force1.color = HexToColor( "84a358" );
						state++;
					}else{
						t_force1.color = HexToColor( "e8515c" );
					}
				}
				if( _data.ForceType.Count >= 2 ) {
					i_force2.gameObject.SetActive(true);
					i_force2.sprite = Resources.Load<Sprite>("armedforces/"+_data.ForceType[1].image);
					t_force2.text = _data.ForceType[1].qta.ToString();

					int check = CheckArmedForce( _data.ForceType[1].profession_id , _data.ForceType[1].qta);
					if(check == 1) {
						t_force2.color = HexToColor( "84a358" );
						state++;
					}else{
						t_force2.color = HexToColor( "e8515c" );
					}
				}
				if( _data.ForceType.Count >= 3 ) {
					i_force3.gameObject.SetActive(true);
					i_force3.sprite = Resources.Load<Sprite>("armedforces/"+_data.ForceType[2].image);
					t_force3.text = _data.ForceType[2].qta.ToString();

					int check = CheckArmedForce( _data.ForceType[2].profession_id , _data.ForceType[2].qta);
					if(check == 1) {
						t_force3.color = HexToColor( "84a358" );
						state++;
					}else{
						t_force3.color = HexToColor( "e8515c" );
					}
				}
				if(  _data.ForceType.Count >= 4 ) {
					i_force4.gameObject.SetActive(true);
					i_force4.sprite = Resources.Load<Sprite>("armedforces/"+_data.ForceType[3].image);
					t_force4.text = _data.ForceType[3].qta.ToString();

					int check = CheckArmedForce( _data.ForceType[3].profession_id , _data.ForceType[3].qta);
					if(check == 1) {
						t_force4.color = HexToColor( "84a358" );
						state++;
					}else{
						t_force4.color = HexToColor( "e8515c" );
					}
				}
				// An empty ForceType list also passes, since state 0 equals Count 0.
				if(state == _data.ForceType.Count){
					b_accept.interactable = timer >= 0;
				}
			}
		} ));

		StopCoroutine("force_player");		
		return state;
	}

	/// <summary>
	/// Posts the player id as JSON in the form field "request", waits for the reply, and on success
	/// stores the parsed list in forcePlayer before calling back with 1.
	/// </summary>
	IEnumerator force_player(Action<int> callback){

		int doned =0;
		string serialized = JsonConvert.SerializeObject( new Get_Force_player {  player_id = load_interface.PlayerLogged.player_id} );

		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2+"/GetForce_Player"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized );
		request.Send();

		// Yielding on the request suspends this coroutine until BestHTTP finishes it.
		yield return StartCoroutine(request);

		switch (request.State)
		{
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess)
			{
				// Replaces any earlier list, so a new fetch starts with the server's qta_in_use
				// values.
				forcePlayer = JsonConvert.DeserializeObject<Npc_Force_player_List>(request.Response.DataAsText);       
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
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
	/// Returns 1 if any entry matches. Every matching entry with enough free quantity reserves qta,
	/// so two records of the same profession with 5 free each both get 3 added for a need of 3.
	/// </summary>
	public int CheckArmedForce(int profession_id,int qta){
		int state = 0;
		foreach( Npc_Force_Player force in forcePlayer.Force_player){
			// Holding exactly the required quantity passes. For example, 10 owned with 2 in use
			// leaves 8, which passes a need of 8 but not 9.
			if( force.profession_id == profession_id && force.qta - force.qta_in_use >=qta){
				force.qta_in_use = force.qta_in_use + qta;
				state = 1;
			}
		}
		return state;
	}

	/// <summary>
	/// Unlike CheckArmedForce, nothing is reserved, so two requirements for the same object are
	/// each checked against the full stock.
	/// </summary>
	public int CheckInventoryResource(int object_id,int qta){
		int state = 0;
		foreach( Item_Stock stock in listItem.List_Item){
			// Owning exactly qta is enough.
			if( stock.object_id == object_id && stock.qta >=qta){
				state = 1;
			}
		}
		return state;
	}

	/// <summary>
	/// Expects at least six hex digits as RRGGBB, with alpha fixed at 255. For example, ff8000
	/// gives 255, 128, 0.
	/// </summary>
	private Color HexToColor(string hex)
	{
		//  http://answers.unity3d.com/questions/812240/convert-hex-int-to-colorcolor32.html

		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);  
	}

	/// <summary>
	/// Disables accept first, so it stays off until the inventory response arrives and every shown
	/// resource passes.
	/// </summary>
	public int GetInventoryPlayer(CityInQuest _data){
		b_accept.interactable = false;
		state = 0;
		int max=0;
		StartCoroutine(inventory_player((int status) => {
			if (status != 0) {
				max++;
				// Starts red and turns green only when the check passes.
				t_force1.color = HexToColor( "e8515c" );
				i_force1.gameObject.SetActive(true);
				// Entry 0 must exist here; an empty ResourceType list throws inside the callback.
				i_force1.sprite = Resources.Load<Sprite>(_data.ResourceType[0].image);
				t_force1.text = _data.ResourceType[0].qta.ToString();

				int check = CheckInventoryResource( _data.ResourceType[0].object_id , _data.ResourceType[0].qta);
				if(check == 1) {
					t_force1.color = HexToColor( "84a358" );
					state++;
				}

				// Only a list of exactly two adds the second slot, so a list of three shows just
				// the first entry and max stays 1.
				if(_data.ResourceType.Count == 2) {
					max = max+1;
					t_force2.color = HexToColor( "e8515c" );
					i_force2.gameObject.SetActive(true);
					i_force2.sprite = Resources.Load<Sprite>(_data.ResourceType[1].image);
					t_force2.text = _data.ResourceType[1].qta.ToString();

					check = CheckInventoryResource( _data.ResourceType[1].object_id , _data.ResourceType[1].qta);
					if(check == 1) {
						t_force2.color = HexToColor( "84a358" );
						state++;
					}
				}	

				// With two resources and only one held, state is 1 and max is 2, so accept stays
				// disabled.
				if(state == max){
					b_accept.interactable = timer >= 0;
				}
			}
		} ));

		StopCoroutine("inventory_player");		
		return state;

	}

	/// <summary>
	/// Same request pattern as force_player. It also sends the language id from DIC, not this
	/// component's language_id field, and stores the result in listItem.
	/// </summary>
	IEnumerator inventory_player(Action<int> callback){

		int doned =0;
		string serialized = JsonConvert.SerializeObject( new Get_ListItem {  player_id = load_interface.PlayerLogged.player_id ,language_id=Singleton<DIC>.Instance.language_id} );

		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2+"/Get_Inventory"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized );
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
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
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
	/// Shows the accepted overlay immediately, then passes the whole controller to Missions.
	/// </summary>
	public void accept_mission(){
		p_accepted.gameObject.SetActive(true);
		Missions.Instance().AcceptMission(this);
	}
}
