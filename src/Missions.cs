/*
 * Generates, saves and settles timed city missions on the map, and shows their panels and rewards.
 * ReloadCity collects the cities under the map object and loads the mission list stored as JSON
 * under missionData.p4. It settles expired accepted missions into the shared reward totals, tops
 * the list up with random missions and writes it back. AcceptMission marks one stored mission
 * accepted, may take resources from the player's stock through the server, and then requests
 * travel steps that GetMovimentsSteps appends under moviments.p4. Server calls run as coroutines
 * whose callbacks fire only when a request finishes with a success status.
 */
using Newtonsoft.Json;
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using BestHTTP;
using simple;

public class Missions : MonoBehaviour {

	//assets
	public GameObject p_missions_dialog;
	public Button b_close;
	public Text t_missions_description;
	public GameObject mission_prefab;

	/// <summary>
	/// Cities collected by assign_listCityOnMap; CreateMission picks from this list, so it must
	/// hold at least one city before any mission is created.
	/// </summary>
	public List_ofCityonMap listCityonMap = new List_ofCityonMap();
	/// <summary>
	/// Live mission list; ReloadCity and AcceptMission replace it wholesale with the stored JSON,
	/// so in-memory edits not yet written are lost on those reads.
	/// </summary>
	public List_CityInQuest listCityinQuest = new List_CityInQuest();
	/// <summary>
	/// Travel steps from the last successful get_steps reply, read afterwards by the
	/// GetMovimentsSteps callback.
	/// </summary>
	public Moviment_Step_List _steplist = new Moviment_Step_List();

	/// <summary>
	/// Set by GetMovimentsSteps before get_steps starts; get_steps sends object_id_target from this
	/// field but takes the player's city directly from load_interface.
	/// </summary>
	public int 	object_id_player;
	public int  object_id_target;

	/// <summary>
	/// Cached scene instance handed out by Instance.
	/// </summary>
	private static Missions missions;
	/// <summary>
	/// Totals summed by GiveReward_Quest over every mission settled in one ReloadCity pass, then
	/// shown and sent by SendReward_Quest and reset to zero by ReloadCity.
	/// </summary>
	public int money_earned,prosperity_earned,reputation_earned;

	//reward
	public GameObject p_reward;
	public Image igold,isilver,ibronze; //img reward moneys
	public Text tgold,tsilver,tbronze;  //text reward moneys
	public Image ifamily1,ifamily2;		//img reward family
	public Text tfamily1,tfamily2;		//text reward family
	public Text welcome_text;			//text reward title
	public AudioSource audioS;			//reward Sound 


	//point panel
	public Text t_gold;
	public Text t_silver;
	public Text t_bronze;
	public Text t_reputation;

	
	/// <summary>
	/// Finds and caches the scene's Missions on first use; Unity's bool test also treats a
	/// destroyed instance as missing, so it searches again. Returns null after logging when the
	/// scene has none.
	/// </summary>
	public static Missions Instance ()
	{
		if (!missions) {
			missions = FindObjectOfType(typeof(Missions)) as Missions;
			if (!missions)
				Debug.LogError ("Neet to have one Missions in your scene.");
		}
		return missions;        
	}


	private void assign_listCityOnMap ()
	{	

		GameObject map = GameObject.Find ("map");
		CityMap_Controller _cityMap;
		
		foreach (Transform t in map.transform) {

			// Only children whose names start with obj are treated as cities; every child of map
			// needs a name at least three characters long, because Substring(0, 3) throws on a
			// shorter one.
			String prefix = t.name.Substring(0, 3);
			if(prefix == "obj")
			{
				_cityMap = t.GetComponent<CityMap_Controller>();
				// Cities whose point value equals 30 are kept out of the mission pool.
				if(_cityMap.original_data.point != 30)
				{
					CityOnMap _city = new CityOnMap();
					_city.object_id 	= _cityMap.original_data.object_id ;
					// The image name is stored without its .png extension.
					_city.city_image 	= _cityMap.original_data.image.Replace(".png", string.Empty); ;
					_city.city_name 	= _cityMap.original_data.description ;
					RectTransform position = _cityMap.GetComponent<RectTransform>();
					_city.position = position.position ;
					listCityonMap.City.Add(_city) ;
				}
			}		
		}
	}
	

	
	
	/// <summary>
	/// Must run after the map's city objects exist, since both the mission pool and the per-city
	/// icons are looked up by GameObject names of the form obj_ followed by the city id.
	/// </summary>
	public void ReloadCity () 
	{

		assign_listCityOnMap();
		int create_missions = 0 ;
		//Database read every missions quest
		IOComponent iocq = IORoot.findIO("missionData.p4");
		// Without the storage entry nothing is read, generated or written.
		if (iocq == null)
		{	 			
			return ;
		}	
		//read or create
		string missionString = iocq.readString();
		// A null string means nothing has been stored yet; that branch seeds 30 new missions
		// instead of topping up to 40.
		if (missionString != null) {
			DateTime dateNow = new DateTime ();
			dateNow = DateTime.Now;
			listCityinQuest = JsonConvert.DeserializeObject<List_CityInQuest>(missionString);
			foreach(CityInQuest _cityinquest in listCityinQuest.City)
			{
				// Any mission whose end time has passed gets state 0 here, accepted or not, so the
				// RemoveAll below drops it.
				double difference = (_cityinquest.end_start - dateNow).TotalSeconds;

				if(difference < 0)
				{
					_cityinquest.state = 0 ;
				}

				// Only accepted missions get the accepted icon and can be settled; an expired
				// mission that was never accepted is simply removed.
				if( _cityinquest.accepted == 1)
				{
					
					GameObject _city = GameObject.Find("obj_"+_cityinquest.city_id);
					if(_city != null)
					{
						CityMap_Controller  _cMC = _city.GetComponent<CityMap_Controller>();

						//icon sped painting!	
						_cMC.acceptedQuest(_cityinquest.face);
						
						
						//finished missions!!!
						if(_cityinquest.end_start < System.DateTime.Now)
						{
							_cityinquest.state = 0 ;
							_cMC.noQuest();

							//if type is murder, cackle quest.					
							int player_success = UnityEngine.Random.Range (1,100); 
							
							if(_cityinquest.type_id == 3)
							{
								if(player_success < _cityinquest.target.possibility)
								{
									GiveReward_Quest(_cityinquest);
								}
							}
							if(_cityinquest.type_id != 3)
							{

								GiveReward_Quest(_cityinquest);
							}
							// Each settled mission schedules its own hide of the reward panel
							// seven seconds later.
							Invoke("CloseReward_Quest" , 7f);
						}

					}
				}
			}
			// Every rewarded mission adds at least 240, so a positive total means at least one
			// reward this pass, and the panel is shown once for the sum. SendReward_Quest's
			// coroutine builds its request body before its first yield, so zeroing the fields
			// below does not change what is sent.
			if(money_earned > 0)
			{
				SendReward_Quest();
				money_earned 			= 0 ;
				prosperity_earned 		= 0 ;
				reputation_earned 		= 0 ;
			}

			// Drops both expired missions and settled ones, because GiveReward_Quest also sets
			// state 0.
			listCityinQuest.City.RemoveAll(x => x.state == 0);
			// Tops the list up to 40: for example, 28 surviving missions lead to 12 new ones. More
			// than 40 survivors give a negative count, and the loop below then creates none.
			create_missions = 40 - listCityinQuest.City.Count;


		} else {

			create_missions = 30 ;
		}


		//CREATE MISSIONS QUESTS
		for (int i=1; i<=create_missions; i++)
		{
			// Mode 0 is the standard mission.
			CreateMission (0);
		}


		//READ COUNT MISSION FOR EVERY TOWN
		foreach(CityInQuest _city in listCityinQuest.City)
		{

			// Refreshes the quest icon of every listed city, including those CreateMission has
			// just styled.
			GameObject c = GameObject.Find("obj_"+_city.city_id);
			if(c != null)
			{
				CityMap_Controller  cMC = c.GetComponent<CityMap_Controller>();
				cMC.ShowQuest(_city.type_id ,_city.face , cMC.original_data.description);
			}
		}



		//writeString database.
		String _missionActivitySerialized = JsonConvert.SerializeObject(listCityinQuest);
		// Writes the pruned and topped-up list back, so the next read sees the same missions.
		iocq.writeString(_missionActivitySerialized);

	}
	
	/// <summary>
	/// Builds one random mission for a random city from listCityonMap and appends it to
	/// listCityinQuest without saving; the caller writes the list. The object obj_ plus that city's
	/// id must exist, as its controller is used without a null check.
	/// </summary>
	private void CreateMission(int modequest)
	{

		//modequest = 0 <- standard
		//modequest = 1 <- story 


		CityInQuest missione = new CityInQuest();

		//city select
		int  cityIndex = UnityEngine.Random.Range (0,listCityonMap.City.Count); 

		//start quest time
		DateTime dateStart = new DateTime ();
		dateStart = DateTime.Now;

		GameObject c = GameObject.Find("obj_"+listCityonMap.City[cityIndex].object_id);
		CityMap_Controller  cMC = c.GetComponent<CityMap_Controller>();

		// A fresh GUID is the key AcceptMission uses to find this mission again in the stored
		// list.
		missione.mission_uid  = Guid.NewGuid().ToString();
		missione.modequest = modequest ; 
		missione.city_id = listCityonMap.City[cityIndex].object_id ;
		missione.city_image = listCityonMap.City[cityIndex].city_image;

		// Type 0 to 3: type 0 fills ForceType, type 2 fills ResourceType, type 3 creates a target
		// with a success chance, and type 1 adds no extra data.
		int  _type  = UnityEngine.Random.Range (0,4);
		missione.type_id =_type;

		missione.date_start = dateStart;
		missione.city_name = listCityonMap.City[cityIndex].city_name;
		// The quest giver combines the player's family name with a random first name from
		// generate_name.
		missione.quest_giver = load_interface.PlayerInGameData.PlayeringameInformations.family_name + " " + generate_name(1) ;
		// Upper bounds are exclusive: reputation_family falls between 1 and 4, and
		// reputation_in_family between 1 and 9.
		missione.reputation_family = UnityEngine.Random.Range (1,5);
		missione.reputation_in_family = UnityEngine.Random.Range (1,10);;

		
		//la missione sabotaggio viene assegnata a caso.
		missione.obj_sabotage = UnityEngine.Random.Range (1,6); 

		//target img
		int imgIndex  = UnityEngine.Random.Range(1,60);

		string finalIndex = "00"+imgIndex;
		// Pads the index (1 to 59) to two digits by prefixing 00 and keeping the last two
		// characters: 7 gives 007 and then 07, and 42 gives 0042 and then 42.
		missione.face = finalIndex.Substring(finalIndex.Length - 2, 2);

		//per settare lo stile della città.
		cMC.ShowQuest(_type ,missione.face , listCityonMap.City[cityIndex].city_name);
		
		// difficolta. 
		int time_difficulty = UnityEngine.Random.Range(3,10);
		// The duration is 3 to 9 minutes, applied to end_start below. Base pay is 240 to 479,
		// which a type 3 mission later multiplies by the target's danger level.
		missione.reward_money = UnityEngine.Random.Range(240,480);
		
		//CONSEGNA DI FORCE TYPE
		if(missione.type_id == 0)
		{

			// profession and images are parallel arrays read at the same typeIndex, so both must
			// keep eight entries in matching order.
			int[] 		profession 	= {14,15,16,22,23,24,25,27};
			string[] 	images 		= {
				"arcie_on","fanle_on","cavle_on",
				"lancie_on","bales_on","fanpe_on","cavpe_on","archi_on"};

			// The four entries are drawn independently, so the same profession can appear more
			// than once.
			for( int i= 1 ; i<= 4; i++)
			{
				int qta = UnityEngine.Random.Range (10,100);
				int typeIndex = UnityEngine.Random.Range (0,8);

				MissionForceType item = new MissionForceType();
				item.profession_id = profession[typeIndex];
				item.qta = qta;
				item.image = images[typeIndex] ; 
				missione.ForceType.Add(item);
				
			}
			
		}
		if(missione.type_id == 1)
		{
			
		}
		if(missione.type_id  == 2)
		{

			//resource
			int[] 		resources 	= {1053,1052,1051,1050,978,962,977,979,973,960,969,970,971,961 }; //id resource missions
			// resources and image_store are parallel: the same typeIndex picks an id and its
			// image, so both must keep 14 entries in matching order.
			string[] 	image_store = {"stores/detail/oggetti sacchi-carne"
				,
				"stores/detail/oggetti sacchi-pane"
				,
				"stores/detail/oggetti sacchi-frutta"
				,
				"stores/detail/oggetti sacchi-farina"
				,	
				"stores/detail/oggetti casse-materie prime8"
				,	
				"stores/detail/oggetti casse-materie prime10"
				,	
				"stores/detail/oggetti casse-materie prime7"
				,	
				"stores/detail/oggetti casse-materie prime9"
				,	
				"stores/detail/oggetti casse-materie prime3"
				,	
				"stores/detail/oggetti casse-materie prime"
				,	
				"stores/detail/oggetti casse-materie prime17"
				,	
				"stores/detail/oggetti casse-materie prime18"
				,	
				"stores/detail/oggetti casse-materie prime19"
				,	
				"stores/detail/oggetti casse-materie prime1" 
			};


			// Two entries of 3 to 7 units each, and the same resource can be drawn twice;
			// AcceptMission later removes these quantities from the player's stock.
			for( int i= 1 ; i<= 2; i++)
			{

				//quantità di cibo da consegnare
				int qta = UnityEngine.Random.Range (3,8);
				int typeIndex = UnityEngine.Random.Range (0,14);
				
				MissionResourceType item = new MissionResourceType();
				item.object_id = resources[typeIndex] ;
				item.qta = qta;
				item.image = image_store[typeIndex] ; 
				missione.ResourceType.Add(item);
				

			}
			
		}
		
		//CONSEGNA DI MURDER
		if(missione.type_id  == 3)
		{
			
			//target img
			int targetImgIndex  = UnityEngine.Random.Range(1,60);
			
			string targetFinalIndex = "00"+targetImgIndex;
			
			
			//random name target
			string final_name = generate_name(0);

			
			//create target.
			MissionTarget _target = new MissionTarget();
			_target.name =  final_name;
			_target.face = targetFinalIndex.Substring(targetFinalIndex.Length - 2, 2);
			_target.age = UnityEngine.Random.Range (19,53).ToString();	
			// Danger ranges from 1 to 5; a lower danger level earns a larger success bonus below.
			_target.pericolosity = UnityEngine.Random.Range (1,6);

			//calcolo possibilità in base alla quest e al reward.
			_target.possibility = UnityEngine.Random.Range (10,30);; 

			// Possibility is a base of 10 to 29 plus a bonus that falls with danger: 40, 30, 20,
			// 10 or 5. For example, a base of 15 at danger 2 gives 45.
			if(_target.pericolosity == 1)
			{
				_target.possibility += 40;
				
			}
			if(_target.pericolosity == 2)
			{
				_target.possibility += 30;
			}
			if(_target.pericolosity == 3)
			{
				_target.possibility += 20;

			}
			if(_target.pericolosity == 4)
			{
				_target.possibility += 10;
			}
			if(_target.pericolosity == 5)
			{
				_target.possibility += 5;
			}

			// Pay scales with danger, so 300 at danger 4 becomes 1200: riskier targets pay more
			// and succeed less often.
			missione.reward_money = missione.reward_money * _target.pericolosity;
			missione.target = _target ;
			
		}
		
		// end_start is the deadline that ReloadCity compares with the clock.
		missione.end_start  = missione.date_start.AddMinutes(time_difficulty);
		// State 1 keeps the mission through ReloadCity's removal of state 0 entries.
		missione.state = 1 ;
		
		listCityinQuest.City.Add(missione) ;


	}

	/// <summary>
	/// Returns the last numberCharacters characters, or the whole string when more are asked for
	/// than exist: Right("abc", 2) gives "bc", and Right("abc", 5) gives "abc".
	/// </summary>
	public string Right(string original, int numberCharacters){
		return original.ToString().Substring(
			(numberCharacters > original.Length)
			? 0
			: (original.Length - numberCharacters));
	}
	
	//open missions panel  
	public void ShowMissionPanel(InMapObject data)
	{
		p_missions_dialog.SetActive(true);
		t_missions_description.text = DIC.Instance.LMan.getString("t_missions_description") + " "  + data.description ;


		// Clears the previous city's rows, then builds one row from mission_prefab for each
		// mission whose city_id equals data.object_id. Destroy only takes effect at the end of the
		// frame, so the old rows still exist during this call.
		GameObject areaQuest = GameObject.Find("p_missions_content");
		foreach (Transform t in  areaQuest.transform) {
		
			Destroy(t.gameObject);

		}

		foreach(CityInQuest _cityinquest in listCityinQuest.City)
		{

			if(data.object_id == _cityinquest.city_id)
			{

				GameObject quest =  Instantiate(mission_prefab);
				Mission_Controller mc = quest.GetComponent<Mission_Controller>();
				
				// A prefab without a Mission_Controller stops the build, leaving the remaining
				// missions without rows.
				if(mc == null)
				{
					Debug.LogError("Controller error");
					return;
				}
				
				mc.Init(_cityinquest);
			}

		}




	}

	//accepted mission!! 
	public void AcceptMission(Mission_Controller _controller)
	{
		// Rereads the stored list instead of using the in-memory one, marks the mission whose uid
		// matches the controller's as accepted, and saves. Nothing happens without the storage
		// entry or a stored list.
		IOComponent iocq = IORoot.findIO("missionData.p4");
		if (iocq == null) 
		{	
			return ;
		}

		//read or create missione
		string missionString = iocq.readString();
		if (missionString != null) {
			
			//descrializag
			listCityinQuest = JsonConvert.DeserializeObject<List_CityInQuest>(missionString);
			
			//foreaches.
			foreach(CityInQuest _cityinquest in listCityinQuest.City)
			{

				if(_cityinquest.mission_uid == _controller._original_city.mission_uid)
				{	
					_cityinquest.accepted = 1;

					//adesso setto l'immagine della città che deve essere sicika ed esposiva
					GameObject c = GameObject.Find("obj_"+_cityinquest.city_id);
					if(c != null)
					{
						CityMap_Controller  cMC = c.GetComponent<CityMap_Controller>();

						cMC.acceptedQuest(_cityinquest.face);
					}

					
					// Resource missions take their quantities out of the player's stock at
					// acceptance: each entry becomes a negative move, so 5 units are sent as qta
					// -5.
					if(_cityinquest.type_id == 2)
					{


						List_Move_Stock _move_resource = new List_Move_Stock();

						foreach(MissionResourceType _missionresource in _cityinquest.ResourceType )
						{
							Move_Stock _move = new Move_Stock();
							_move.object_id = _missionresource.object_id;
							_move.player_id = load_interface.PlayerLogged.player_id;
							_move.qta = (_missionresource.qta * -1);
							_move.store_id = 0 ;
							_move_resource.listStock.Add(_move);
						}
						
						// The callback does nothing with the status, so the mission stays accepted
						// whatever the stock request returns.
						StartCoroutine(Send_Move_Stock(_move_resource, (status) => 
						                               {
							
							if(status != 0)
							{
								
							}
							
						})
						               );
						StopCoroutine("Send_Move_Stock");
					}


				}
			}




			//serializag
			String _missionActivitySerialized = JsonConvert.SerializeObject(listCityinQuest);
			// Saved before the steps request starts, so the accepted flag persists whatever that
			// request returns.
			iocq.writeString(_missionActivitySerialized);
			
			// Runs once a stored list has been read, even when no mission in it matched the uid.
			GetMovimentsSteps (_controller._original_city.mission_uid, _controller._original_city.city_id , "Mission" );

		}
	}


	/// <summary>
	/// Posts the moves as a single JSON form field named request. The callback runs only when the
	/// request finishes with a success status: it gets 1 when the reply has a body and 0 otherwise.
	/// Every other outcome is only logged.
	/// </summary>
	IEnumerator Send_Move_Stock(List_Move_Stock _listMoveStock, System.Action<int> callback)
	{
		int doned = 0;

		Global globaldata = new Global ();  
		var serialized = JsonConvert.SerializeObject(_listMoveStock);
		HTTPRequest request =new HTTPRequest(new Uri(globaldata.http_path_v2 + "/MoveList_Move_Stock"), HTTPMethods.Post );
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request",     serialized);
		request.Send();
		// Wait while the request finishes
		yield return StartCoroutine(request);
		
		switch (request.State) {
			
			
			// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
				
				if(request.Response.DataAsText != null)
				{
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

			
			// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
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
	/// Hides the dialog only; its rows are cleared the next time ShowMissionPanel runs.
	/// </summary>
	public void close()
	{

		p_missions_dialog.SetActive(false);
	}
	
	//set information 
	public void GetMovimentsSteps(string uid , int city_id, string type)
	{
		
		//STEPS!!!
		
		//object_id_player
		object_id_player = load_interface.PlayerLogged.city_id ;
		
		//object_id_target
		object_id_target = city_id;
		

		// get_steps reads object_id_target, so it must be set before this coroutine starts. On
		// success the callback appends one movement, with an entry per returned step, to the list
		// under moviments.p4 and asks Robot to show it.
		StartCoroutine(get_steps((status) => {
			if(status != 0 )
			{
				//read moviments and save.
				IOComponent io = IORoot.findIO("moviments.p4");
				if (io == null) 
				{	
					return ;
				}
				

				MovimentList _moviments;
				
				
				//control 
				string movimentString = io.readString ();
				// With nothing stored yet, a new empty movement list is started.
				if (movimentString == null) {
					
					//clear the file
					io.writeString(null);
					
					//create file;
					_moviments = new MovimentList() ;	
					
				} else {
					
					
					//maybe the list exist.
					_moviments = JsonConvert.DeserializeObject<MovimentList>(movimentString);
				}
				
				
				//for every moviment
				DateTime dateStart = new DateTime ();
				dateStart = DateTime.Now;
				
				SingleMoviment _newsingleMoviment = new SingleMoviment();
				// The movement is keyed by the uid passed in, and the same uid is handed to
				// show_single_moviment.
				_newsingleMoviment.uid = uid;
				_newsingleMoviment.type = type;
				_newsingleMoviment.date_start = dateStart;
				
				//for every step in list!
				foreach(Moviment_Step mstep in _steplist.Moviment_Step)
				{
					ListStepInMoviment stepmoviment = new ListStepInMoviment();
					stepmoviment.city_id = mstep.object_id_start;
					stepmoviment.target_id = mstep.object_id_end ;
					stepmoviment.time = mstep.travel_total ;
					_newsingleMoviment._moviment.Add(stepmoviment);
				}
				
				
				//writeString database.
				_moviments._singlemoviment.Add(_newsingleMoviment);
				String _moveActivitySerialized = JsonConvert.SerializeObject(_moviments);
				io.writeString(_moveActivitySerialized);
				
				
				//show one moviment.
				Robot.Instance().show_single_moviment(uid);
				


			}
				}));
		StopCoroutine("get_steps");
		
		
		
		
	}
	

	
	/// <summary>
	/// Requests the route from the player's city to object_id_target. On success it replaces
	/// _steplist and then calls back with 1; with a null body it calls back with 0 and _steplist
	/// keeps its previous value.
	/// </summary>
	IEnumerator get_steps(System.Action<int> callback)
	{
		
		
		int doned = 0;
		Global globaldata = new Global ();  
		
		var serialized = JsonConvert.SerializeObject(new Get_Moviment_Step_List() { 
			player_id = load_interface.PlayerLogged.player_id , 
			object_id_player = load_interface.PlayerLogged.city_id ,
			object_id_target = object_id_target
		});
		HTTPRequest request =new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetMoviment_Step"), HTTPMethods.Post );
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request",     serialized);
		request.Send();
		// Wait while the request finishes
		yield return StartCoroutine(request);
		
		switch (request.State) {
			
			
			// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
				
				if(request.Response.DataAsText != null)
				{
					_steplist = JsonConvert.DeserializeObject<Moviment_Step_List>(request.Response.DataAsText);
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
			
			
			// The request finished with an unexpected error. The request's Exception property may contain more info about the error.
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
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



	//REWARD QUEST

	//Calculate everithing for send to ht server,
	public bool GiveReward_Quest(CityInQuest cityInQuest)
	{
		
		// Only an accepted mission pays. Paying clears accepted and sets state 0, so a second call
		// for the same mission adds nothing. The method always returns true.
		if(cityInQuest.accepted == 1)
		{

			//calc money reward;
			money_earned 			+= cityInQuest.reward_money;
			// reputation_in_family is added to prosperity_earned and reputation_family to
			// reputation_earned; send_update_reward sends these as point_in_family and
			// family_point.
			prosperity_earned 		+= cityInQuest.reputation_in_family;
			reputation_earned 		+= cityInQuest.reputation_family ;
			cityInQuest.accepted 	 = 0 ;
			cityInQuest.state 		 = 0 ;



			//INOLTRE AGGIUNGIAMO L'ITEMS OGGETTO DI SABOTAGGIO IN BASE ALLA TAGRET IN DB
			List_Move_Stock _move_resource = new List_Move_Stock();
			Move_Stock _move = new Move_Stock();


			// Maps obj_sabotage values 1 to 5 to one of five object ids, and one unit of that
			// object is added to the player's stock. Any other value leaves object_id unset here.
			if(cityInQuest.obj_sabotage == 1 ) { _move.object_id = 881 ; }
			if(cityInQuest.obj_sabotage == 2 ) { _move.object_id = 882 ; }
			if(cityInQuest.obj_sabotage == 3 ) { _move.object_id = 883 ; }
			if(cityInQuest.obj_sabotage == 4 ) { _move.object_id = 884 ; }
			if(cityInQuest.obj_sabotage == 5 ) { _move.object_id = 885 ; }


			_move.player_id = load_interface.PlayerLogged.player_id;
			_move.qta = 1 ;
			_move.store_id = 0 ;
			_move_resource.listStock.Add(_move);
			
			StartCoroutine(Send_Move_Stock(_move_resource, (status) => 
			                               {
				
				if(status != 0)
				{
					
					
					
				}
				
			})
			               );
			StopCoroutine("Send_Move_Stock");
		}

		
		return true ;
		
	}

	
	//close quest reward 
	public void CloseReward_Quest()
	{
		
		// ReloadCity calls this by name through Invoke, so the method name must stay in step with
		// that string.
		p_reward.gameObject.SetActive(false);
		

	}
	
	//write reward quest and send to web server!
	public bool SendReward_Quest()
	{
		
		// Shows the rewards summed during the current ReloadCity pass and sends them to the
		// server; the player's local money and reputation change only when the server reports
		// success.
		p_reward.gameObject.SetActive(true);
		

		
		//lang
		welcome_text.text = DIC.Instance.LMan.getString("t_reward"); 
		
		//show info
		PlayerMoney pm = new PlayerMoney();
		// Converts the bronze total into coins: 1000 becomes 4 gold, 3 silver and 4 bronze.
		pm	 	   = MoneyConverter.conversion(money_earned);
		
		// n0 inserts group separators and commas are swapped for dots, so 1,234 is shown as 1.234
		// where the culture groups digits with commas.
		tgold.text 	   = pm.gold.ToString("n0").Replace (",",".");
		tsilver.text   = pm.silver.ToString();
		tbronze.text   = pm.bronze.ToString();

		
		ifamily1.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png", string.Empty) ) ;
		ifamily2.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem) ;
		
		//reputation
		tfamily1.text  = prosperity_earned.ToString();
		tfamily2.text  = reputation_earned.ToString();
		

		//audio reward
		audioS.Play();
		
		//send db server update status player quest
		int money = money_earned, reputation = reputation_earned; // ReloadCity zeroes the fields before the answer comes
		StartCoroutine(send_update_reward((status) => 
		                                  {
			
			if(status != 0 )
			{
				// Adds the captured money and reputation; prosperity is sent to the server but not
				// added to the local player data.
				load_interface.PlayerInGameData.PlayeringameInformations.money 				= load_interface.PlayerInGameData.PlayeringameInformations.money + money;
				load_interface.PlayerInGameData.PlayeringameInformations.family_reputation 		= load_interface.PlayerInGameData.PlayeringameInformations.family_reputation + reputation;
				ShowPlayerMoney(load_interface.PlayerInGameData.PlayeringameInformations.money);
				ShowPlayerReputation();
			}
			
		})
		               );
		StopCoroutine("send_update_reward");
		
		return true ;
		
	}
	
	
	
	
	//serve a salvare i move del player. accepted = 0 !
	IEnumerator send_update_reward(System.Action<int> callback)
	{
		int doned = 0;
		
		Global globaldata = new Global ();  
		
		var serialized = JsonConvert.SerializeObject (new Send_Update_Reward() {
			player_id = load_interface.PlayerLogged.player_id, 
			money = money_earned, 
			point_in_family = prosperity_earned ,
			family_point = reputation_earned
		});
		HTTPRequest request =new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Update_PlayerRewards"), HTTPMethods.Post );
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request",     serialized);
		request.Send();
		// Wait while the request finishes
		yield return StartCoroutine(request);
		
		switch (request.State) {
			
			
			// The request finished without any problem.
		case HTTPRequestStates.Finished:
			if (request.Response.IsSuccess) {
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

	//player in game interface
	public void ShowPlayerMoney(int money)
	{
		PlayerMoney pm = new PlayerMoney();
		pm	 	=  MoneyConverter.conversion(money);
		
		
		t_gold.text 	 = pm.gold.ToString("n0").Replace (",",".");
		t_silver.text      = pm.silver.ToString();
		t_bronze.text      = pm.bronze.ToString();
		
		
	}
	
	public void ShowPlayerReputation()
	{
		// Uses the same separator swap as the gold display.
		t_reputation.text 			= 	load_interface.PlayerInGameData.PlayeringameInformations.family_reputation.ToString("n0").Replace (",",".");
		
	}

	
	/// <summary>
	/// Type 0 gives a first name followed by an epithet, type 1 gives the first name alone, and any
	/// other type gives an empty string.
	/// </summary>
	private string generate_name(int type)
	
	{
		
		string randomname = string.Empty ;
		// Must equal the length of attribute, because it bounds the epithet index.
		int length_attribute=17;
		
		// The index runs from 0 to 370, so names must keep at least 371 entries.
		int name_index = UnityEngine.Random.Range (0,371);
		int attri_index = UnityEngine.Random.Range(0,length_attribute);
		string[] attribute = new string[]{"lo Strano","lo Zoppo","il Bello","il Biondo","il Rosso"
			,"il Brutto","il Moro","il Bruno","il Pazzo","il Veloce","lo Svelto","il Ladro","l'Ingannatore"
			,"il Serio","lo Storpio","il Duro","il Leone"};
		string[] names = new string[]{"Abbondanzio","Abbondio","Adalberto","Adalgiso","Adalrico"
			,"Adamo","Adorato","Adriano","Agostino","Alarico","Alberico","Alberto","Alderico","Aldobrando"
			,"Alessandro","Alfiero","Alighiero","Alvaro","Amaranto","Amato","Ambrogio","Amelio","Amerigo"
			,"Anacleto","Anastasio","Angelico","Angelo","Ansaldo","Anselmo","Antimo","Antioco","Antonio"
			,"Arcibaldo","Arduino","Ariberto","Ariosto","Aristodemo","Armido","Aroldo","Arrigo","Arturo"
			,"Ascanio","Attilio","Augusto","Aurelio","Baldovino","Bartolommeo","Basilio","Bellino","Benedetto"
			,"Benvenuto","Bernardo","Bertoldo","Biagio","Bonifacio","Bruno","Caio","Callisto","Candido","Carlo"
			,"Cassio","Cecilio","Cirillo","Claudio","Cornelio","Costantino","Cristiano","Cristoforo","Damiano"
			,"Dario","Decimo","Demetrio","Desiderio","Diletto","Dionisio","Domenico","Domiziano","Domizio"
			,"Donato","Eberardo","Edoardo","Efisio","Egidio","Egisto","Eleano","Eligio","Eliseo"
			,"Elviano","Elvio","Emiliano","Ennio","Enrico","Eraldo","Erasmo","Ercolano","Eriberto"
			,"Ermanno","Ermenegildo","Eugenio","Eusebio","Eustachio","Evaristo","Ezio"
			,"Fabiano","Fabio","Fausto","Federico","Fedro"
			,"Feliciano","Ferdinando","Fermo","Fernando","Ferruccio"
			,"Filiberto","Filippo","Fiorenzo","Flaminio","Flaviano"
			,"Flavio","Folco","Fortunato","Fosco","Francesco"
			,"Franco","Fulgenzio","Fulvio","Furio","Gaetano"
			,"Galeazzo","Galileo","Gandolfo","Gavino","GIrardo"
			,"Germano","Gervasio","Giacinto","Giacomo","Gianni"
			,"Gilberto","Gioacchino","Giordano","Giorgio","Giosuè"
			,"Giovanni","Girolamo","Giulio","Giusto","Glauco"
			,"Goffredo","Graziano","Gregorio","Gualtiero","Guglielmo"
			,"Guido","Gustavo","Igino","Ilario","Ippolito"
			,"Isacco","Isidoro","Ivano","Ivo","Jacobo"
			,"Lamberto","Lanfranco","Lazzaro","Leandro","Leo"
			,"Leonardo","Leopoldo","Letterio","Lidio","Livio"
			,"Lorenzo","Luciano","Lucio","Lucrezio","Ludovico"
			,"Luigi","Lupo","Manfredo","Marcello","Marco"
			,"Mariano","Marino","Mario","Martino","Marzio"
			,"Massimiliano","Massimo","Matteo","Maurizio","Mauro"
			,"Modesto","Muzio","Narciso","Nazario","Nazzareno"
			,"Nereo","Niccolò","Nicolò","Oddo","Oliviero"
			,"Omero","Onofrio","Onorato","Onorio","Orazio"
			,"Orlando","Osvaldo","Ottaviano","Ottavio","Ottorino"
			,"Ovidio","Paolo","Patrizio","Peleo","Pellegrino"
			,"Piero","Pietro","Pio","Placido","Plinio"
			,"Pompeo","Priamo","Raffaello","Raimondo","Raniero"
			,"Remo","Renzo","Riccardo","Rinaldo","Roberto"
			,"Rodolfo","Rolando","Romano","Romeo","Romolo"
			,"Romualdo","Rosario","Ruffino","Ruggero","Sabino"
			,"Sebastiano","Severo","Sigismondo","Silvano","Silvestro"
			,"Silvio","Sirio","Sisto","Stefano","Taddeo"
			,"Tancredi","Tarciso","Tarquinio","Teobaldo","Teodoro"
			,"Terenzio","Teseo","Tiberio","Timoteo","Tito"
			,"Tiziano","Tolomeo","Tommaso","Torquato","Tristano"
			,"Tullio","Ubaldo","Ugo","Umberto","Valentino"
			,"Valeriano","Valerio","Venanzio","Vinicio","Virgilio"
			,"Virginio","Vittorio","Viviano","Zaccheo"
			
			//Antichi
			,"Aiolo","Ami","Apollonio","Artù","Giosafatto","Scildo"
			,"Pipino","Bovo","Brandano","Barinto","Bruto","Cucullino","Eliduco","Orso","Engisto"
			,"Ermanarico","Ernesto","Galvano","Lancillotto","Fingallo","Florio","Galato"
			,"Guerino","Idiero","Isengrino","Ivano","Lanvalo","Merlino","Oggieri","Osvaldo"
			,"Partenopeo","Renardo","Rinaldo","Teodorico","Troilo","Turpino"
			
			, "Daniello","Giovannozzo" ,"Ruberto" ,"Bonaccorso" ,"Agnolo" ,"Niccolaio" ,
			"Sandro" ,"Amerigo" ,"Neri" ,"Zanobi" ,"Pagolo" , "Giannozzo" , "Pazzino" ,"Uberto" ,
			"Angiolino" ,"Mariotto" , "Dinozzo" ,"Barduccio" ,"Bugliaffo" ,"Giuliano" , "Cristofano" ,"Scarlatto" ,
			"Lorenzetto" ,"Banco" ,"Foresto" ,"Cino" , "Berardo" , "Rosso" ,"Lutozzo" ,"Lodovico" , "Lippaccio" ,
			"Ubertino" ,"Nero" , "Ridolfo" ,"Corso" ,"Chino" ,"Orsino" ,"Lanfredino" , "Guidetto" , "Alesso" ,
			"Rinieri" , "Buono" ,"Pegolotto" ,"Bartolo" ,"Castello" , "Nofri" ,"Albizzo" , "Cocchi" , "Andreuolo" ,
			"Zello" , "Salito" , "Cocco" ,"Meglino"};
		
		
		if(type == 0)
		{
			randomname = names[name_index]  +  " " + attribute[attri_index] ;
		}
		
		if(type == 1)
		{
			randomname = names[name_index] ;
		}
		
		return randomname;

	}
	
}
