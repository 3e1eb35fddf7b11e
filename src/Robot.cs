/*
 * Drives the game's periodic background work on the map screen. Start_Update schedules repeating
 * calls that poll the server for unread messages, pending battles and map object data, reload
 * missions, and, for low-reputation families, pop up tips pointing at a city. Each server poll
 * runs as a coroutine that posts a JSON body in a form field named "request" and hands back a
 * status through a callback, which runs only when the response is a success. Battle results
 * gathered by checkBattle go into battleShortList and are paged through the result panel with idx,
 * using Result_Show, Result_Next, Result_Prev and Result_Check. Movements saved locally in
 * "moviments.p4" are replayed on the map by show_moviments, which also prunes finished ones from
 * the file.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using BestHTTP;
using BestHTTP.Forms;
using Newtonsoft.Json;

/// <summary>
/// Scene component reached through the static Instance accessor, which caches the first Robot found
/// in the scene.
/// </summary>
public class Robot : MonoBehaviour
{

	public Moviment_Step_List stepList = new Moviment_Step_List ();
	/// <summary>
	/// Battles whose stato is 1, collected by checkBattle; this is the list the result panel pages
	/// through with idx.
	/// </summary>
	public Battle_Short_List battleShortList = new Battle_Short_List ();
	/// <summary>
	/// The full pending-battle list as last returned by get_battle_list; it is replaced only when a
	/// successful response carries text.
	/// </summary>
	public Battle_Short_List battleList = new Battle_Short_List ();
	/// <summary>
	/// Filled from "missionData.p4" by check_tips_missions and then filtered down to tip
	/// candidates.
	/// </summary>
	public List_CityInQuest listCityinQuest = new List_CityInQuest ();
	/// <summary>
	/// Built by assign_listCityOnMap from the map's city objects and filtered by check_tips_battle.
	/// </summary>
	public List_ofCityonMap listCityonMap = new List_ofCityonMap ();

	public GameObject UI_messages_panel;
	public Text t_number_messages;
	/// <summary>
	/// Seconds left before the refresh bar wraps; Update counts it down and resets it to 180.
	/// </summary>
	public float targetTime;
	/// <summary>
	/// Length of the current countdown, used as the denominator of the bar fill; 0 means it has not
	/// been captured yet.
	/// </summary>
	public float originalTime;
	public Image bar;
	public int countdown;
	/// <summary>
	/// Cached singleton reference, set lazily by Instance.
	/// </summary>
	private static Robot robot;
	/// <summary>
	/// Count of messages whose readed flag is 0 in the last successful message poll.
	/// </summary>
	public int NumberOfNewMessage;
	public GameObject meaple_prefab;
	public GameObject moviment_prefab;
	public GameObject point_prefab;

	public int battleFound;
	public GameObject p_battle_result;
	public Button b_successivo,b_precedente,b_close;
	public Text t_congratulation,t_conquest;
	public Image i_result, i_city;
	public Text t_reward,t_family,t_player;
	public Image i_family, i_player;
	/// <summary>
	/// Index of the battle result currently shown; it must stay within battleShortList, which
	/// Result_Check enforces by disabling the buttons at either end.
	/// </summary>
	public int idx;
	public AudioSource ok,no;
	public GameObject battle_list_prefab;
	public int numberOfBattle;

	private double angleBetween;

	/// <summary>
	/// Map objects from the last successful GetRemoteData response, read by update_world's
	/// callback.
	/// </summary>
	private InMap ObjectInMap;
	public GameObject ui_tips;
	public Text t_text_tips;
	public Image i_image_tips;
	public Button b_moveon_tips,b_close_tips;
	public Text t_moveon_tips;

	public GameObject map;
	public GameObject s_map;

	/// <summary>
	/// Shared gate for both tip checks; tips are only shown while it is 0.
	/// </summary>
	public static int check_tips = 0;

	/// <summary>
	/// Advances the refresh progress bar each frame while a countdown is running.
	/// </summary>
	void Update ()
	{
		if (targetTime > 0f) {
			// On the first frame after a reset, originalTime is 0, so it picks up the full
			// countdown length and the bar starts near empty.
			if (originalTime < targetTime) {
				originalTime = targetTime;
			}
			targetTime -= Time.deltaTime;
			// When the countdown runs out, it restarts at 180 s, the same interval Start_Update
			// gives update_world, and the next frame recaptures originalTime.
			if (targetTime <= 0f) {
				targetTime = 180f;
				originalTime = 0f;
			} else {
				// Fill rises from 0 to 1 as time elapses; with originalTime 180 and targetTime 45
				// the bar is 1 - 45/180 = 0.75 full.
				bar.fillAmount = 1f - targetTime / originalTime;
			}

		}
	}

	public static Robot Instance ()
	{
		// The search runs only while no instance is cached, so later calls are a plain field read;
		// with no Robot in the scene it logs an error and returns null.
		if (!robot) {
			robot = FindObjectOfType (typeof(Robot)) as Robot;
			if (!robot)
				Debug.LogError ("Neet to have one Robot in your scene.");
		}
		return robot;
	}

	public void Start_Update ()
	{
		// Arguments are first delay and repeat interval in seconds: messages from 1 s then every
		// 120 s, missions from 10 s every 90 s, battles from 5 s every 60 s, map refresh from 180
		// s every 180 s.
		InvokeRepeating ("checkMessage", 1, 120);
		InvokeRepeating ("checkMissions", 10, 90);
		InvokeRepeating ("checkBattle", 5, 60);
		InvokeRepeating ("update_world", 180, 180);

		// The reputation test runs once here, so tip scheduling is decided at start and does not
		// change while reputation grows.
		if (load_interface.PlayerInGameData.PlayeringameInformations.family_reputation < 500) {
			InvokeRepeating ("check_tips_missions", 11, 33);
			InvokeRepeating ("check_tips_battle", 26, 231);
		}
		show_moviments ();
		get_remote_data ();
		// Starts the progress bar countdown in step with the first update_world call, which is
		// also due after 180 s.
		targetTime = 180f;
		originalTime = 0f;
	}

	public void End_Update ()
	{
		// Stops only the message and mission polls.
		CancelInvoke ("checkMessage");
		CancelInvoke ("checkMissions");
	}

	public void checkMissions ()
	{
		Missions.Instance ().ReloadCity ();
	}

	public void checkMessage ()
	{
		// Status is 1 only after a successful response; the callback takes no action either way,
		// since showMessage is already called inside the coroutine.
		StartCoroutine (icheck_message ((int status) => {
			if (status != 0) {

			}
		}));
		StopCoroutine ("icheck_message");
	}

	IEnumerator icheck_message (Action<int> callback)
	{
		int doned = 0;
		Global globaldata = new Global ();
		List_Messages messageList;
		Get_ListMessages messageRequest = new Get_ListMessages ();
		messageRequest.player_id = load_interface.PlayerLogged.player_id;
		var serialized = Newtonsoft.Json.JsonConvert.SerializeObject (messageRequest);

		// Posts to Get_Messages with the logged player's id serialized as JSON in the "request"
		// form field.
		HTTPRequest request = new HTTPRequest (new Uri (globaldata.http_path_v2 + "/Get_Messages"), HTTPMethods.Post);
		request.FormUsage = HTTPFormUsage.UrlEncoded;
		request.AddField ("request", serialized);

		request.Send ();
		// Yielding on the request suspends the coroutine until BestHTTP finishes, fails, aborts or
		// times out.
		yield return StartCoroutine (request);

		switch (request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
				if (request.Response.DataAsText != null) {
					messageList = Newtonsoft.Json.JsonConvert.DeserializeObject<List_Messages> (request.Response.DataAsText);
					// The counter is reset before counting so each poll reports the current total,
					// not a running sum.
					NumberOfNewMessage = 0;
					foreach (Messages _messages in messageList.list) {
						if (_messages.readed == 0) {
							NumberOfNewMessage += 1;
						}
					}
					showMessage (NumberOfNewMessage);
				}
				// The callback fires even when the body is null; in that case the count and panel
				// keep their previous values.
				doned = 1;
				callback (doned);
			} else {
				Debug.LogWarning (String.Format ("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
					request.Response.StatusCode,
					request.Response.Message,
					request.Response.DataAsText));
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			Debug.LogWarning ("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
			break;

		// The request aborted, initiated by the user.
		case HTTPRequestStates.Aborted:
			Debug.LogWarning ("Request Aborted!");
			break;

		// Ceonnecting to the server is timed out.
		case HTTPRequestStates.ConnectionTimedOut:
			Debug.LogError ("Connection Timed Out!");
			break;

		// The request didn't finished in the given time.
		case HTTPRequestStates.TimedOut:
			Debug.LogError ("Processing the request Timed Out!");
			break;
		}

	}

	/// <summary>
	/// Shows the message badge with the count when at least one message is unread, and hides the
	/// panel when the count is 0.
	/// </summary>
	public void showMessage (int NumberOfNewMessage)
	{
		if (NumberOfNewMessage > 0) {
			UI_messages_panel.gameObject.SetActive (true);
			t_number_messages.text = NumberOfNewMessage.ToString ();
		} else {
			UI_messages_panel.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Rebuilds the map's movement markers from the locally stored movement list and rewrites the
	/// file without the finished entries.
	/// </summary>
	public void show_moviments ()
	{
		MovimentList mlist;

		DateTime now = DateTime.Now;
		simple.IOComponent io;
		io = simple.IORoot.findIO ("moviments.p4");
		// With no stored file there is nothing to show and nothing is written.
		if (io == null) {
			return;
		}

		var json = io.readString ();
		if (json != null) {
			mlist = Newtonsoft.Json.JsonConvert.DeserializeObject<MovimentList> (json);
			foreach (SingleMoviment singlemov in mlist._singlemoviment) {
				int secondstotal = 0;
				// A movement's total duration is the sum of its step times in seconds.
				foreach (ListStepInMoviment step in singlemov._moviment) {
					secondstotal = secondstotal + step.time;
				}
				// Compared in local time: a movement started at 10:00:00 with steps of 30 and 45 s
				// ends at 10:01:15, so at 10:01:00 it is drawn and kept, and at 10:02:00 it is
				// marked finished.
				if (now < singlemov.date_start.AddSeconds (secondstotal)) {
					GameObject NewObj = Instantiate (moviment_prefab);
					Moviment_controller controller = NewObj.GetComponent<Moviment_controller> ();
					if (controller == null) {
						Debug.LogError ("Error");
						// Returning here leaves the file unchanged, so finished movements are not
						// pruned on this call.
						return;
					}
					controller.Init (singlemov);
					singlemov.state = 0;
				} else {
					singlemov.state = 1;
				}

			}
			// State 0 means still running and kept; state 1 means finished and dropped before the
			// list is written back.
			mlist._singlemoviment.RemoveAll (x => x.state == 1);
			//Assegno i nuovi movimenti
			var jsonreserialized = Newtonsoft.Json.JsonConvert.SerializeObject (mlist);
			io.writeString (jsonreserialized);

		} else {
			return;
		}
	}

	/// <summary>
	/// Draws a single stored movement by its uid, with no check on whether it has already finished;
	/// an unknown uid draws nothing.
	/// </summary>
	public void show_single_moviment (string uid)
	{
		MovimentList mlist;
		simple.IOComponent io;
		io = simple.IORoot.findIO ("moviments.p4");
		var json = io.readString ();
		mlist = Newtonsoft.Json.JsonConvert.DeserializeObject<MovimentList> (json);
		SingleMoviment singlemov = mlist._singlemoviment.Find (s => s.uid == uid);
		if (singlemov != null) {
			GameObject NewObj = Instantiate (moviment_prefab);
			Moviment_controller controller = NewObj.GetComponent<Moviment_controller> ();
			if (controller == null) {
				Debug.LogError ("Error");
				return;
			}
			controller.Init (singlemov);
		}
	}

	/// <summary>
	/// Fires five independent downloads of configuration files; each completion callback
	/// deserializes its body into a static field on load_interface.
	/// </summary>
	public void get_remote_data ()
	{
		Global globaldata = new Global ();
		var requestshop = new HTTPRequest (new Uri (globaldata.http_path_data + "/shop.txt"),
			                  (request, response)=>
		{
			var json = response.DataAsText;
			load_interface.InventoryConfigurations = Newtonsoft.Json.JsonConvert.DeserializeObject<Stores> (json);
		});
		// Send returns at once, and the five responses can arrive in any order, so code reading
		// these fields must not assume they are all loaded.
		requestshop.Send ();

		var requestdef = new HTTPRequest (new Uri (globaldata.http_path_data + "/defence_system.txt"),
			                 (request, response)=>
		{
			var json = response.DataAsText;
			load_interface.DefenceConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Defence_Config> (json);
		});
		requestdef.Send ();

		var requestdefvalue = new HTTPRequest (new Uri (globaldata.http_path_data + "/defence_value.txt"),
			                      (request, response)=>
		{
			var json = response.DataAsText;
			load_interface.DefenceConfigValue = Newtonsoft.Json.JsonConvert.DeserializeObject<Defence_Config_Value> (json);
		});
		requestdefvalue.Send ();

		var requestinveconf = new HTTPRequest (new Uri (globaldata.http_path_data + "/investment_system.txt"),
			                      (request, response)=>
		{
			var json = response.DataAsText;
			load_interface.InvestimentsConfig = Newtonsoft.Json.JsonConvert.DeserializeObject<Investiments_Config> (json);
		});
		requestinveconf.Send ();

		var requesttax = new HTTPRequest (new Uri (globaldata.http_path_data + "/tax_scale.txt"),
			                 (request, response)=>
		{
			var json = response.DataAsText;
			load_interface.Tax_Scale = Newtonsoft.Json.JsonConvert.DeserializeObject<tax_value> (json);
		});
		requesttax.Send ();
	}


	/// <summary>
	/// Polls pending battles, redraws the battle list, sets city countdowns and opens the result
	/// panel for battles whose stato is 1.
	/// </summary>
	public void checkBattle ()
	{
		// Emptied before the request so results from earlier polls are not shown again.
		battleShortList.BattleShortList.Clear ();
		StartCoroutine (get_battle_list ((int status) => {
			if (status != 0) {
				// Runs only after a successful response; on failure the list, the countdowns and
				// the panel are left as they were.
				numberOfBattle = battleList.BattleShortList.Count;
				// Every entry under the "p_list" object is destroyed before new list items are
				// created, so the list matches this response only.
				foreach (Transform t in GameObject.Find("p_list").transform)
				{
					GameObject.Destroy(t.gameObject);
				}

				foreach (Battle_Short _battle in battleList.BattleShortList) {

					// stato 0 is a battle still in progress: it gets a list entry and, if its city
					// has no countdown running, a timer.
					if (_battle.stato == 0) {
						GameObject NewObj;
						Battle_Controller_General controller;
						GameObject cityplayer = GameObject.Find ("obj_" + _battle.city_id);
						// Assumes a map object named "obj_" plus the battle's city id exists; a
						// missing one leaves cityplayer null.
						CityMap_Controller controllercity = cityplayer.GetComponent<CityMap_Controller> ();
						//Settiamo il call down

						if (controllercity.timerMax == 0) {
							DateTime now = DateTime.UtcNow;
							DateTime battleEnd = _battle.date_start.AddSeconds (_battle.duration);
							// The end time is date_start + duration, measured in UTC. A battle
							// ending in 90 s passes 90; one that has already ended passes 0.
							TimeSpan diff = now.Subtract (battleEnd);
							int diffsec = Convert.ToInt32 (diff.TotalSeconds);
							if (diffsec < 0) {
								diffsec *= -1;
							} else {
								diffsec = 0;
							}
							controllercity.show_time_battle (diffsec);
						}
						NewObj = Instantiate (battle_list_prefab);
						controller = NewObj.GetComponent<Battle_Controller_General> ();
						if (controller == null) {
							Debug.LogError ("Controller error");
							return;
						}
						controller.Init (_battle);
					}

					// stato 1 is a battle with a result to report, queued for the result panel.
					if (_battle.stato == 1) {
						battleShortList.BattleShortList.Add (_battle);
					}
				}
				// A new set of results is shown from the first one; the buttons are set before the
				// panel is drawn.
				if (battleShortList.BattleShortList.Count > 0) {
					idx = 0;
					Result_Check ();
					Result_Show ();
				}
			}
		}));
		StopCoroutine ("get_battle_list");
	}

	IEnumerator get_battle_list (Action<int> callback)
	{
		int doned = 0;
		Global globaldata = new Global ();
		GetBattle_List battleRequest = new GetBattle_List ();
		// State 0 asks the server for pending battles of the logged player.
		battleRequest.state = 0;//battaglie in pending
		battleRequest.player_id = load_interface.PlayerLogged.player_id;
		var serialized = Newtonsoft.Json.JsonConvert.SerializeObject (battleRequest);

		HTTPRequest request = new HTTPRequest (new Uri (globaldata.http_path_v2 + "/GetList_Battle"), HTTPMethods.Post);
		request.FormUsage = HTTPFormUsage.UrlEncoded;
		request.AddField ("request", serialized);

		request.Send ();
		yield return StartCoroutine (request);

		switch (request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
				if (request.Response.DataAsText != null) {
					// Only the field is replaced here; the callback that reads it runs right
					// after.
					battleList = Newtonsoft.Json.JsonConvert.DeserializeObject<Battle_Short_List> (request.Response.DataAsText);
				}
				doned = 1;
				callback (doned);
			} else {
				Debug.LogWarning (String.Format ("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
					request.Response.StatusCode,
					request.Response.Message,
					request.Response.DataAsText));
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			Debug.LogWarning ("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
			break;

		// The request aborted, initiated by the user.
		case HTTPRequestStates.Aborted:
			Debug.LogWarning ("Request Aborted!");
			break;

		// Ceonnecting to the server is timed out.
		case HTTPRequestStates.ConnectionTimedOut:
			Debug.LogError ("Connection Timed Out!");
			break;

		// The request didn't finished in the given time.
		case HTTPRequestStates.TimedOut:
			Debug.LogError ("Processing the request Timed Out!");
			break;
		}
	}

	/// <summary>
	/// Hides the result panel and drops the queued results, so the next poll starts from an empty
	/// list.
	/// </summary>
	public void Result_Close ()
	{
		battleShortList.BattleShortList.Clear ();
		p_battle_result.SetActive (false);
	}

	/// <summary>
	/// Fills the result panel for the battle at idx and, on a win, applies the conquest to the
	/// city's local data and to the player's reputation.
	/// </summary>
	public void Result_Show ()
	{
		p_battle_result.SetActive (true);
		// The city object is looked up by name, so the queued battle's city must still exist on
		// the map.
		GameObject cityObject = GameObject.Find ("obj_" + battleShortList.BattleShortList [idx].city_id.ToString ());
		CityMap_Controller controller = cityObject.GetComponent<CityMap_Controller> ();
		//Setto la bandierina
		i_family.sprite = Resources.Load<Sprite> ("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
		i_player.sprite = Resources.Load<Sprite> ("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace (".png", String.Empty));
		t_player.text = battleShortList.BattleShortList [idx].reward_player.ToString ();
		t_family.text = battleShortList.BattleShortList [idx].reward_family.ToString ();
		i_city.sprite = controller.i_city.sprite;

		// The battle counts as won when percentage_victory is at least dado: with 60 and a roll of
		// 45 it is won, and with a roll of 61 it is lost.
		if (battleShortList.BattleShortList [idx].percentage_victory >= battleShortList.BattleShortList [idx].dado) {
			//battaglia vinta
			t_congratulation.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_congratulation_ok");
			t_conquest.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_conquest_ok").Replace ("%1", controller.original_data.description);
			t_reward.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_reward_ok");
			i_result.sprite = Resources.Load<Sprite> ("image/vittoria 1");
			ok.Play ();
			//Aggiorno la citta da vincitoru
			controller.i_playersimbol.sprite = Resources.Load<Sprite> ("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace (".png", String.Empty));
			controller.i_reputationplayer.sprite = Resources.Load<Sprite> ("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
			// Ownership is rewritten only in the local copy of the city data; the map refresh from
			// update_world later replaces it with server data.
			controller.original_data.propertyplayer_id = load_interface.PlayerLogged.player_id;
			controller.original_data.propertyplayer_name = load_interface.PlayerInGameData.PlayeringameInformations.name;
			controller.original_data.propertyplayer_simbol = load_interface.PlayerInGameData.PlayeringameInformations.emblem_name;
			controller.original_data.propertyplayer_family_id = load_interface.PlayerInGameData.PlayeringameInformations.family_id;
			controller.original_data.propertyplayer_family_name = load_interface.PlayerInGameData.PlayeringameInformations.family_name;
			// The player reward is added to the family reputation, which is then shown in the rank
			// label.
			load_interface.PlayerInGameData.PlayeringameInformations.family_reputation = load_interface.PlayerInGameData.PlayeringameInformations.family_reputation + battleShortList.BattleShortList [idx].reward_player;
			// "n0" gives a whole number with group separators, and the commas are replaced by
			// dots; in a culture that groups with commas, 12345 becomes "12,345" and then
			// "12.345".
			Singleton<load_interface>.Instance.t_point.text=Singleton<DIC>.Instance.LMan.getString ("t_description_rank_points")+" "+load_interface.PlayerInGameData.PlayeringameInformations.family_reputation.ToString("n0").Replace(",",".");
		} else {
			//battaglia persa
			t_congratulation.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_congratulation_no");
			t_conquest.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_conquest_no").Replace ("%1", controller.original_data.description);
			t_reward.text = Singleton<DIC>.Instance.LMan.getString ("t_description_battle_reward_no");
			i_result.sprite = Resources.Load<Sprite> ("image/sconfitta");
			no.Play ();
		}
	}

	/// <summary>
	/// Moves to the next result; the Next button is disabled on the last result by Result_Check,
	/// which keeps idx within range.
	/// </summary>
	public void Result_Next ()
	{
		idx++;
		Result_Show ();
		Result_Check ();
	}

	public void Result_Prev ()
	{
		idx--;
		Result_Show ();
		Result_Check ();
	}

	/// <summary>
	/// Enables both paging buttons, then disables Next on the last result and Prev on the first;
	/// with a single result both end up disabled, and with three results and idx 2 only Prev stays
	/// active.
	/// </summary>
	public void Result_Check ()
	{
		b_successivo.interactable = true;
		b_precedente.interactable = true;
		if (idx == battleShortList.BattleShortList.Count - 1) {
			b_successivo.interactable = false;
		}
		if (idx == 0) {
			b_precedente.interactable = false;
		}
	}

	/// <summary>
	/// Refreshes each map object's data from the server and redraws the ones that currently show
	/// their details.
	/// </summary>
	public void update_world ()
	{//invochiamo il server per carimanre tutti datie ggiornati...
		StartCoroutine (GetRemoteData ((int status) => {
			if (status != 0) {
				foreach (InMapObject _childs in ObjectInMap.ObjectInMap) {
					GameObject go;
					// Objects with point 30 are looked up as "fortress_" plus the id; all others
					// as "obj_" plus the id, and each must exist with a CityMap_Controller.
					if (_childs.point == 30) {
						go = GameObject.Find ("fortress_" + _childs.object_id);
					} else {
						go = GameObject.Find ("obj_" + _childs.object_id);
					}
					CityMap_Controller cm = go.GetComponent<CityMap_Controller> ();
					cm.original_data = _childs;
					// Only objects whose data_show is 1 are redrawn at once; the others keep the
					// new data until they are next shown.
					if (cm.data_show == 1) {
						cm.show_data ();
					}
				}
			}
		}));
		StopCoroutine ("GetRemoteData");
		// This prints as soon as the coroutine starts, before any data has arrived.
		print ("dati aggiornati dalla mappa ...");
	}

	IEnumerator GetRemoteData (Action<int> callback)
	{
		Global globaldata = new Global ();
		int status = 0;
		GetInMapObject mapRequest = new GetInMapObject ();
		// The map request always asks for instance 12.
		mapRequest.istance_id = 12;
		var serialized = Newtonsoft.Json.JsonConvert.SerializeObject (mapRequest);
		HTTPRequest request = new HTTPRequest (new Uri (globaldata.http_path_v2 + "/InMapElement_2"), HTTPMethods.Post);
		request.FormUsage = HTTPFormUsage.UrlEncoded;
		request.AddField ("request", serialized);


		request.Send ();
		yield return StartCoroutine (request);

		switch (request.State) {
		// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
				// On success the whole map object list is replaced before the callback walks it.
				ObjectInMap = Newtonsoft.Json.JsonConvert.DeserializeObject<InMap> (request.Response.DataAsText);
				status = 1;
				callback (status);
			} else {
				Debug.LogWarning (String.Format ("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
					request.Response.StatusCode,
					request.Response.Message,
					request.Response.DataAsText));
			}
			break;

		// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			Debug.LogWarning ("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
			break;

		// The request aborted, initiated by the user.
		case HTTPRequestStates.Aborted:
			Debug.LogWarning ("Request Aborted!");
			break;

		// Ceonnecting to the server is timed out.
		case HTTPRequestStates.ConnectionTimedOut:
			Debug.LogError ("Connection Timed Out!");
			break;

		// The request didn't finished in the given time.
		case HTTPRequestStates.TimedOut:
			Debug.LogError ("Processing the request Timed Out!");
			break;
		}
	}

	/// <summary>
	/// Offers a tip pointing at a random open mission city, taken from the locally stored mission
	/// data.
	/// </summary>
	private void check_tips_missions ()
	{
		// Skipped while tips are disabled or while a tip panel is already open, so a shown tip is
		// not replaced.
		if ((check_tips == 0)&&(!ui_tips.activeInHierarchy)) {
			simple.IOComponent io;
			io = simple.IORoot.findIO ("missionData.p4");
			if (io == null) {
				return;
			}
			var json = io.readString ();
			if (json != null) {
				DateTime now = DateTime.Now;
				listCityinQuest = Newtonsoft.Json.JsonConvert.DeserializeObject<List_CityInQuest> (json);
				// Mission entries of type 0 or 2 and entries already accepted are removed, leaving
				// only open missions as candidates.
				listCityinQuest.City.RemoveAll(x=>x.type_id == 0);
				listCityinQuest.City.RemoveAll(x=>x.type_id == 2);
				listCityinQuest.City.RemoveAll(x=>x.accepted == 1);
				if (listCityinQuest.City.Count == 0) {
					return;
				}
				// With an int range the upper bound is exclusive, so the index is always a valid
				// position in the filtered list.
				int random = UnityEngine.Random.Range(0,listCityinQuest.City.Count);
				ui_tips.gameObject.SetActive(true);
				t_text_tips.text=Singleton<DIC>.Instance.LMan.getString("show_mission_tips");
				//Cerchiamo i dati della città random trovata
				GameObject cityplayer = GameObject.Find ("obj_" + listCityinQuest.City [random].city_id);
				CityMap_Controller controllercity = cityplayer.GetComponent<CityMap_Controller> ();
				t_moveon_tips.text=controllercity.original_data.description;
				string _percorso = "object/" + controllercity.original_data.image;
				_percorso = _percorso.Replace (".png", String.Empty);
				i_image_tips.sprite = Resources.Load<Sprite>(_percorso);
				//metto il valore nel listner per muovere la mappa
				b_moveon_tips.onClick.RemoveAllListeners();
				b_moveon_tips.onClick.AddListener(()=>moveoncity(listCityinQuest.City[random].city_id));
			}
		}
	}

	/// <summary>
	/// Scrolls the map so the chosen city sits at the scroll view's origin, then closes the tip
	/// panel after 5 seconds.
	/// </summary>
	private void moveoncity(int city_id)
	{
		ScrollRect rect=s_map.GetComponent<ScrollRect> ();
		RectTransform map_goal=map.GetComponent<RectTransform> ();
		GameObject cityplayer = GameObject.Find ("obj_" + city_id);
		if (cityplayer != null) {
			RectTransform city=cityplayer.GetComponent<RectTransform> ();

			// The offset is taken in the scroll view's local space: the map's position minus the
			// city's position, so that the city lands where the map's anchor point was.
			map_goal.anchoredPosition = (Vector2)rect.transform.InverseTransformPoint(map_goal.position)
				- (Vector2)rect.transform.InverseTransformPoint(city.position);
		}
		
		// The panel closes after the delay even when the city was not found and the map did not
		// move.
		StartCoroutine(WaitAndPrint(5f));		
	}

	private IEnumerator WaitAndPrint(float waitTime)
	{
		yield return new WaitForSeconds(waitTime);
		ui_tips.gameObject.SetActive(false);
	}

	/// <summary>
	/// Offers a tip pointing at a random city that the player's family could attack.
	/// </summary>
	private void check_tips_battle ()
	{
		if (check_tips == 0) {
			// Cities are appended to listCityonMap here, and then the candidates are filtered.
			assign_listCityOnMap ();
//controlliamo le città piu piccole e i nostri limiti
			listCityonMap.City.RemoveAll(x=>x.size >4);
			listCityonMap.City.RemoveAll(x=>x.timetoretake > 0);
			listCityonMap.City.RemoveAll(x=>x.propertyplayerfamily_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id);
			if (listCityonMap.City.Count == 0) {
				return;
			}
			int random = UnityEngine.Random.Range(0,listCityonMap.City.Count);
			ui_tips.gameObject.SetActive(true);
			t_text_tips.text = Singleton<DIC>.Instance.LMan.getString ("show_mission_tips_war");
			//Cerchiamo i dati della città random trovata
			GameObject cityplayer = GameObject.Find ("obj_" + listCityonMap.City [random].object_id);
			CityMap_Controller controllercity = cityplayer.GetComponent<CityMap_Controller> ();
			t_moveon_tips.text = controllercity.original_data.description;
			string _percorso = "object/" + controllercity.original_data.image;
			_percorso=_percorso.Replace(".png",String.Empty);
			i_image_tips.sprite = Resources.Load<Sprite> (_percorso);
			//metto il valore nel listner per muovere la mappa
			b_moveon_tips.onClick.RemoveAllListeners();
			b_moveon_tips.onClick.AddListener(()=>moveoncity(listCityonMap.City[random].object_id));
		}
	}

	/// <summary>
	/// Collects the cities on the map from the children of the "map" object whose name starts with
	/// "obj", skipping objects with point 30.
	/// </summary>
	private void assign_listCityOnMap ()
	{
		GameObject map=GameObject.Find("map");
		foreach (Transform t in map.transform)
		{
			// Every child name must have at least three characters, since Substring(0, 3) throws
			// otherwise.
			if (t.name.Substring(0, 3) == "obj") {
				CityMap_Controller city=t.GetComponent<CityMap_Controller>();
				if (city.original_data.point != 30) {
					CityOnMap cityOnMap = new CityOnMap ();
					cityOnMap.object_id = city.original_data.object_id;
					cityOnMap.city_image = city.original_data.image.Replace (".png", String.Empty);
					cityOnMap.city_name = city.original_data.description;
					// Size is taken from the city's point value, which is the value
					// check_tips_battle limits to 4 or less.
					cityOnMap.size = city.original_data.point;
					cityOnMap.timetoretake=city.original_data.timetoretake;
					cityOnMap.propertyplayerfamily_id=city.original_data.propertyplayer_family_id;
					RectTransform rectTransform = t.GetComponent<RectTransform> ();
					cityOnMap.position = rectTransform.position;
					listCityonMap.City.Add (cityOnMap);
				}
			}
		}
	}

}
