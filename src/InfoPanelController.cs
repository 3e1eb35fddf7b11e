/*
 * Drives the information panel for one map object, a city or a fortress, chosen on the map. Show
 * stores the object in data_original, fills labels and switches action buttons by comparing the
 * owner's player and family ids with the logged-in player's. It then starts coroutines that POST
 * JSON to server endpoints and fill the panel from the replies. Every request coroutine follows
 * the same pattern: serialize a request object with Json.NET, send it as the url-encoded field
 * "request" through BestHTTP, wait, and call the callback only on a successful response; other
 * outcomes are logged. Most methods read data_original, so Show must run before any sub-panel
 * (repair, investment, sabotage, reinforcement, spying, base change) is used.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using BestHTTP;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;

public class InfoPanelController : MonoBehaviour {
	/// <summary>
	/// Batch of stock moves that Send_Stock_Move serializes as a whole; Remove_Item_Inventory fills
	/// it with one move and empties it again after starting the send.
	/// </summary>
	public List_Move_Stock list = new List_Move_Stock();
	public GameObject panel;
	/// <summary>
	/// Cached instance returned by Instance(); it stays null until a lookup succeeds.
	/// </summary>
	private static InfoPanelController infoPanelController;
	public Text l_name;
		public Image i_emblem;
		public Text l_propertyplayer;
		public Text l_conquisted;
		public Image i_family;
		public Text l_conquest;
		public Text l_enter;
		public Text l_home;
		public Image i_city;
		public Text l_investment;
		public Button b_close;
		public Button b_conquest;
		public Button b_enter;
		public Button b_investment;
		public GameObject p_city;
		/// <summary>
		/// Object passed to the latest Show call; nearly every request and handler reads its ids,
		/// coordinates, owner fields and status flags.
		/// </summary>
		public InMapObject data_original;
		public GameObject p_battle;
		public Button b_info;
		public Button b_repair;
		public Text t_repair;
		public GameObject p_confirm;
		public Text t_drepair;
		public Text t_gold;
		public Button b_ok;
		public Button b_no;
		public Text t_sabotage;
		public Button b_sabotage;
		public Button b_home;
		public Button b_confirm_home;
		public Button b_noconfirm_home;
		public Button b_quest;
		public Text t_quest_description;
		public InfoObject infoObject;
		public GameObject p_info;
		public Text t_name;
		public Text t_description;
		public Button b_close_info;
		public GameObject p_description;
		public Image i_emblemfamily;
		public Text t_info;
		public Text t_infoM;
		public Text t_infoF;
		public int opened = 0;
		/// <summary>
		/// One garrison row built by GetDefenceForce: a profession id and the quantity derived for
		/// the current city.
		/// </summary>
		public class force_defence_row {
			public int profession_id;
			public int qta;
		}
		/// <summary>
		/// Garrison description for one city size, rebuilt on every GetDefenceForce call; list gets
		/// one row per profession of the matching level config.
		/// </summary>
		public class list_force_defence {
			public int center = 0;
			public int center_percent = 0 ;
			public int cityvalue = 0;
			public int wall = 0;
			public int moat = 0;
			public List<force_defence_row> list = new List<force_defence_row>();
		}
		public list_force_defence defenceForce = new list_force_defence();
		public Text t_investment_title;
		public Text t_investment_description;
		public Text t_ear_description;
		/// <summary>
		/// Value computed from the player's industries in Check_Industries and handed to each
		/// investment row in InvestMent; it is 0 until the first industry reply arrives.
		/// </summary>
		public int industryvalue = 0;
		public Text t_note1;
		public Text t_note2;
		public Button b_delete_investment;
		public Text t_delete_investment;
		public GameObject ui_confirm_delete_investment;
		public Button b_confirm_delete_investment;
		public Button b_close_delete_investment;
		public Text t_text_delete_investment;
		public Text t_conquest_limit;
		public Transform Emblem;
		public Player_Industry playerIndustry;
		public Investment_OnCity investmentOnCity;
		public GameObject Investiment_Prefab;
		public GetDataRowState _getdatarowstate;
		public Button btn_message;
		public Button btn_profile;
		public string LinkWWW;
		public GameObject p_image_1;
		public Image i_photo_1;
		public GameObject p_image_2;
		public Image i_photo_2;
		public Button b_www;
		public Text t_info_link;
		public Button i_image_1;
		public Button i_image_2;
		/// <summary>
		/// Static, so the link chosen by the latest show_info is shared by every instance; go_www
		/// opens whatever it holds.
		/// </summary>
		public static string Link;
		public GameObject ui_show_image;
		public Image i_igame_max;
		public Text t_confirm_text;
		public GameObject p_confirm_plan;
		/// <summary>
		/// Investment plan picked in Confirm_plan; GoPut_Investment reads its money when the player
		/// confirms.
		/// </summary>
		public Investiment _data;
		public GameObject p_investment;
		public GameObject p_sabotage;
		public Text t_description_sabotage;
		/// <summary>
		/// Each sabotage item has a button (o), a title text (t), a quantity text (q) and an int
		/// counter (i) with the same number.
		/// </summary>
		public Button o881;
		public Text t881;
		public Text q881;
		public int i881 = 0;
		public Button o882;
		public Text t882;
		public Text q882;
		public int i882 = 0;
		public Button o883;
		public Text t883;
		public Text q883;
		public int i883 = 0;
		public Button o884;
		public Text t884;
		public Text q884;
		public int i884 = 0;
		public Button o885;
		public Text t885;
		public Text q885;
		public int i885 = 0;
		public Button b_exit;
		public List_Item_Stock listItem;
		/// <summary>
		/// Filled by choose_sabotage; end_attack runs later through Invoke and reads _city_id,
		/// because data_original may point to another object by then.
		/// </summary>
		public int _object_id;
		public int _city_id;
		public Text t_eventcheck;
		public GameObject attackPrefab;
		public GameObject p_confirm_base;
		public Text t_reinforce_description;
		public Text t_reinforce_incity;
		public Text t_reinforce_tocity;
		/// <summary>
		/// Garrison rows of the reinforcement form, filled by GetDefenceForce; the s rows show the
		/// four stored item kinds.
		/// </summary>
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
		/// Rows where the player picks troops and items to send; check_cost sums their _cost and
		/// isend_reinforcement sends their _qta.
		/// </summary>
		public Battle_Controller p14;
		public Battle_Controller p23;
		public Battle_Controller p15;
		public Battle_Controller p24;
		public Battle_Controller p16;
		public Battle_Controller p25;
		public Battle_Controller p22;
		public Battle_Controller p27;
		public Battle_Controller o894;
		public Battle_Controller o950;
		public Battle_Controller o917;
		public Battle_Controller o928;
		/// <summary>
		/// Player's own troops from GetForce_Player, copied into the p rows by get_player_force2.
		/// </summary>
		public Npc_Force_player_List playerForce = new Npc_Force_player_List();
		public int defenceForceValue;
		/// <summary>
		/// Reinforcement already placed in the city, read with mode 0 in GetDefenceInCity and
		/// passed to both row sets as the starting amounts.
		/// </summary>
		public Npc_Reinforcement _reinforce = new Npc_Reinforcement();
		public Image i_familyreinforce;
		public Image i_playerreinforce;
		public Text t_earnreputation_reinforce;
		public Text t_earnfamily_reinforce;
		public Text t_earreinforce;
		/// <summary>
		/// Total cost of the current selection after division by 240; check_cost also derives
		/// familyearn and personalearn from it.
		/// </summary>
		public int cost = 0;
		public Text t_costreinforce;
		public Text t_levelfortress;
		public Text t_costmoneyreinforce;
		public int familyearn = 0;
		public int personalearn =  0;
		public Button b_sendreinforce;
		public ScrollRect scrollview;
		public List_Item_Stock _listItem;
		public Button b_spionage;
		public Text t_spionage;
		public GameObject ui_spionage;
		public Text t_spionage_description;
		public Text t_c1;
		public Text t_c2;
		public Button b_c1;
		public Button b_c2;
		public GameObject ui_confirm_change_base;
		public Text t_confirm_change_base;
		public Text t_confirm_change_menu;
		public Button b_changehome;
		public Button b_okchangehome;
		public Button b_nochangehome;
		public Text t_ft_level;
		public Text t_ft_costi;
		public Text t_ft_perdite;
		public Text t_ft_confirm;
		public GameObject grp_city;
		public GameObject grp_fortress;
		/// <summary>
		/// Last result of checkAttack, kept as a field as well as returned.
		/// </summary>
		public bool checkAcctack = false;
	/// <summary>
	/// Looks the controller up once with FindObjectOfType and caches it. That search skips inactive
	/// objects, so the first call has to happen while the panel is active; otherwise the error is
	/// logged and null is returned.
	/// </summary>
	public static InfoPanelController Instance() {
		if (!infoPanelController) {
			infoPanelController = FindObjectOfType(typeof(InfoPanelController)) as InfoPanelController;
			if (!infoPanelController)
				Debug.LogError("There needs to be one active infoPanelController script on a GameObject in your scene.");
		}

		return infoPanelController;
	}

		/// <summary>
		/// Entry point for a clicked map object. data_original is assigned first because
		/// checkAttack, Check_rowstate and the info, industry and investment requests all read it.
		/// Robot.check_tips is set to 1 while the panel is open and back to 0 in Hide.
		/// </summary>
		public void Show(Vector3 pos, InMapObject data) {
			data_original = data;
			this.gameObject.SetActive(true);
			Robot.check_tips = 1;
			Check_rowstate();
			// Only objects with point below 30 switch the city group on and the fortress group
			// off; for 30 or more this method leaves both groups unchanged.
			if(data.point < 30) {
				grp_city.gameObject.SetActive(true);
				grp_fortress.gameObject.SetActive(false);
			}
			// checkAttack runs before the protection reply from Check_rowstate arrives; that reply
			// can hide b_conquest again later if the city is still protected.
			bool isAttack = checkAttack();
			if(isAttack == true) {
				b_conquest.gameObject.SetActive(true);
			}
			else {
				b_conquest.gameObject.SetActive(false);
			}
			l_conquest.text = Singleton<DIC>.Instance.LMan.getString("show_city_attack");
			l_enter.text = Singleton<DIC>.Instance.LMan.getString("show_city_city");
			l_investment.text = Singleton<DIC>.Instance.LMan.getString("show_city_investment");
			t_delete_investment.text = Singleton<DIC>.Instance.LMan.getString("delete_city_investment");
			l_home.text = Singleton<DIC>.Instance.LMan.getString("show_city_home");
			t_sabotage.text = Singleton<DIC>.Instance.LMan.getString("show_city_sabotage");
			t_spionage.text = Singleton<DIC>.Instance.LMan.getString("show_city_spy");
			t_confirm_change_menu.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_change_menu");
			// Resources.Load takes paths without an extension, so ".png" is removed from the
			// stored image name.
			i_city.sprite = Resources.Load<Sprite>("object/" + data.image.Replace(".png", string.Empty));
			l_name.text = data.description;
			if(data.inquest == 1) {
				b_quest.gameObject.SetActive(true);
				t_quest_description.text = Singleton<DIC>.Instance.LMan.getString("t_quest_description");
			} else {
				b_quest.gameObject.SetActive(false);
				t_quest_description.text = Singleton<DIC>.Instance.LMan.getString("t_noquest");
			}
			btn_message.gameObject.SetActive(false);
			btn_profile.gameObject.SetActive(false);
			// An owner id above 0 marks an owned object; otherwise the owner labels and emblems
			// are cleared and hidden.
			if(data.propertyplayer_id > 0) {
				// Only the text before the first dot is used as the emblem name, e.g. "abc.png"
				// gives "abc".
				string[] simbolParts = data.propertyplayer_simbol.Split(new string[] {"."},StringSplitOptions.None);
				l_propertyplayer.text = Singleton<DIC>.Instance.LMan.getString("show_city_proprietary") + Environment.NewLine + "<b>" + data.propertyplayer_name +"</b>";
				l_propertyplayer.text = l_propertyplayer.text + Environment.NewLine + "<b>" + data.propertyplayer_family_name +"</b>";
				i_emblem.sprite = Resources.Load<Sprite>("emblem/" + simbolParts[0]); 
				i_emblem.gameObject.SetActive(true);
				i_family.sprite = Resources.Load<Sprite>("emblem_custom/" + data.propertyplayer_family_emblem); 
				i_family.gameObject.SetActive(true);
				// Message and profile buttons appear only for cities owned by someone else. Old
				// listeners are removed first, because the panel is reused and each Show would
				// otherwise add one more handler.
				if(data.propertyplayer_id != load_interface.PlayerLogged.player_id) {
					btn_message.gameObject.SetActive(true);
					btn_message.onClick.RemoveAllListeners();
					btn_message.onClick.AddListener(() => {this.Message(data.propertyplayer_name);});
					btn_profile.gameObject.SetActive(true);
					btn_profile.onClick.RemoveAllListeners();
					btn_profile.onClick.AddListener(() => {this.Profile(data.propertyplayer_id);});
				}
			}
			else {
				l_propertyplayer.text = string.Empty;
				i_emblem.gameObject.SetActive(false);
				i_family.gameObject.SetActive(false);
			}
			t_repair.text = Singleton<DIC>.Instance.LMan.getString("t_repairsimple");
			// When more than one flag is set the later branches overwrite the texts, so peste wins
			// over sommossa and sommossa over incendio; with incendio and peste both 1 the repair3
			// texts and gold "10" are shown.
			if(data.sommossa == 1 || data.incendio == 1 || data.peste == 1) {
				l_enter.text = Singleton<DIC>.Instance.LMan.getString("show_city_city");
				b_repair.gameObject.SetActive(true);
				if(data.incendio == 1) {
					t_repair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair1");
					t_drepair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair_t1");
					t_gold.text = "3";
				}
				if(data.sommossa == 1) {
					t_repair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair2");
					t_drepair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair_t2");
					t_gold.text = "5";
				}
				if(data.peste == 1) {
					t_repair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair3");
					t_drepair.text = Singleton<DIC>.Instance.LMan.getString("show_city_repair_t3");
					t_gold.text = "10";
				}
				// The owner always gets the repair button; anyone else gets it only if the owner's
				// family id equals their own, as the later check turns it back on.
				if(data.propertyplayer_id != load_interface.PlayerLogged.player_id) {
					b_repair.gameObject.SetActive(false);
				} else {
					b_repair.gameObject.SetActive(true);
				}
				if(data.propertyplayer_family_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id) {
					b_repair.gameObject.SetActive(true);
				}
			}
			else {
				b_repair.gameObject.SetActive(false);
			}

			if(data.propertyplayer_family_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id) {
				b_home.gameObject.SetActive(true);
			}else {
				b_home.gameObject.SetActive(false);
			}
			// Sabotage needs an owned object of another family; spying below only needs another
			// family, so unowned objects can be spied on but not sabotaged.
			if(data.propertyplayer_family_id != load_interface.PlayerInGameData.PlayeringameInformations.family_id && data.propertyplayer_id > 0) {
				b_sabotage.gameObject.SetActive(true);
			}
			else {
				b_sabotage.gameObject.SetActive(false);
			}
			if(data.propertyplayer_family_id != load_interface.PlayerInGameData.PlayeringameInformations.family_id) {
				b_spionage.gameObject.SetActive(true);
			} else {
				b_spionage.gameObject.SetActive(false);
			}

			// A fortress (point 30) is handed to Fortess_controller and every action button is
			// hidden, overriding all choices made above, including checkAttack's.
			if(data.point == 30) {
				Singleton<Fortess_controller>.Instance.Fortress(data);
				b_spionage.gameObject.SetActive(false);
				b_sabotage.gameObject.SetActive(false);
				b_enter.gameObject.SetActive(false);
				b_repair.gameObject.SetActive(false);
				b_home.gameObject.SetActive(false);
				b_info.gameObject.SetActive(false);
				b_quest.gameObject.SetActive(false);
				b_investment.gameObject.SetActive(false);
				b_changehome.gameObject.SetActive(false);
				b_conquest.gameObject.SetActive(false);
			} else {
				// Three requests start here; each callback updates its part of the panel when its
				// own reply arrives, in no fixed order.
				check_info();
				Check_Industries();
				Check_Investment();

				if(load_interface.PlayerInGameData.PlayeringameInformations.family_id != data.propertyplayer_family_id) {
					b_enter.gameObject.SetActive(false);
					b_changehome.gameObject.SetActive(false);
				} else {
					b_enter.gameObject.SetActive(true);
					b_changehome.gameObject.SetActive(true);
				}
			}
	}

	/// <summary>
	/// Also closes the repair confirmation and clears the tip flag set in Show.
	/// </summary>
	public void Hide() {
		this.gameObject.SetActive(false);
		p_confirm.SetActive(false);
		Robot.check_tips = 0;
	}

	public void Open_Confirm() {
		p_confirm.SetActive(true);
	}
	public void Close_Confirm() {
		p_confirm.SetActive(false);
	}
	/// <summary>
	/// Sends a type 0 request, which repairs whichever condition data_original carries. On success
	/// it refreshes the player's money, closes the panel and hides the matching effect icons on the
	/// map object found by the name "obj_" plus its id. The flags are the ones stored at Show time.
	/// </summary>
	public void Ok_Confirm() {
		StartCoroutine(GoChangeEnvironment(0, 0,(int status) => {
			if (status != 0) {
				Singleton<load_interface>.Instance.GetPlayerMoney(load_interface.PlayerLogged.player_id);
				p_confirm.SetActive(false);
				this.gameObject.SetActive(false);
				CityMap_Controller mapcontroller = GameObject.Find("obj_" + this.data_original.object_id).GetComponent<CityMap_Controller>();
				if(this.data_original.incendio == 1) {
					mapcontroller.a_flame.gameObject.SetActive(false);
				}
				if(this.data_original.sommossa == 1) {
					mapcontroller.i_sommossa.gameObject.SetActive(false);
				}
				if(this.data_original.peste == 1) {
					mapcontroller.i_peste.gameObject.SetActive(false);
				}
			}
		}));
	}
	/// <summary>
	/// Builds the request for the City_ChangeEnvironment endpoint. Type 0 charges by the flags,
	/// later checks overriding earlier ones, so peste gives type 3 with money 2400. Type 1 maps the
	/// item id to a type with money 0 (881 to 1, 882 to 3, 883 to 2). Type 5 sends type 5. For any
	/// other type, type and money keep Environment_City's defaults.
	/// </summary>
	private IEnumerator GoChangeEnvironment(int type, int object_id ,System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Environment_City _request = new Environment_City();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		if(type == 0) {
			if(this.data_original.incendio == 1) {
				_request.type = 1;
				_request.money = 720;
			}
			if(this.data_original.sommossa == 1) {
				_request.type = 2;
				_request.money = 1200;
			}
			if(this.data_original.peste == 1) {
				_request.type = 3;
				_request.money = 2400;
			}
		}
		if(type == 1) {
			if(object_id == 881) {
				_request.type = 1;
				_request.money = 0;
			}
			if(object_id == 882) {
				_request.type = 3;
				_request.money = 0;
			}
			if(object_id == 883) {
				_request.type = 2;
				_request.money = 0;
			}
		}
		if(type == 5) {
			_request.type = 5;
			_request.money = 0;
		}

		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/City_ChangeEnvironment"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		// BestHTTP's HTTPRequest is itself an enumerator that finishes when the request ends, so
		// the coroutine resumes only once State is final.
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			// The callback runs only here; on server errors, aborts or timeouts it is never
			// called, so the caller's success branch is skipped.
			if(request.Response.IsSuccess)
			{
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Hides this panel and opens the battle panel; Reset is called before Open so the battle
	/// starts with no data from an earlier one.
	/// </summary>
	public void Conquest() {
		this.gameObject.SetActive(false);
		p_battle.gameObject.SetActive(true);
		Battle.Instance().Reset();
		Battle.Instance().Open(data_original);
	}
	public void Message(string player_name) {
		this.gameObject.SetActive(false);
		Singleton<Player>.Instance.to_player_message(player_name);
	}
	public void Profile(int player_id) {
		this.gameObject.SetActive(false);
		Singleton<Player>.Instance.to_player_profile(player_id);
	}
	/// <summary>
	/// Same pattern for the city view: hide, show p_city, reset, then open with the stored object.
	/// </summary>
	public void Enter() {
		this.gameObject.SetActive(false);
		p_city.gameObject.SetActive(true);
		cityController.Instance().Reset();
		cityController.Instance().Open(data_original, 0);
	}
	public void Quest() {
		b_quest.gameObject.SetActive(true);
		Missions.Instance().ShowMissionPanel(data_original);
	}

	/// <summary>
	/// Fortress level sets the discount and multiplier shown in the note and passed to every row: 1
	/// gives 5 and 1, 2 gives 15 and 2, 3 gives 30 and 3, 4 gives 45 and 5, 5 gives 65 and 8. Any
	/// other level leaves both at 0. The numbers replace the "[sconto]" and "[molti]" placeholders
	/// of the localized text.
	/// </summary>
	public void InvestMent() {
		p_investment.gameObject.SetActive(true);
		t_investment_title.text = Singleton<DIC>.Instance.LMan.getString("t_investiment_description");
		t_investment_description.text = Singleton<DIC>.Instance.LMan.getString("t_investiment");
		t_ear_description.text = Singleton<DIC>.Instance.LMan.getString("t_earn");
		GameObject rowObject;
		Investment_Controller investmentRow;
		decimal disc = 0;
		int molti = 0;
		switch(load_interface.PlayerInGameData.PlayeringameInformations.fortress_level) {
		case 1:
			disc = 5;
			molti = 1;
			break;
		case 2:
			disc = 15;
			molti = 2;
			break;
		case 3:
			disc = 30;
			molti = 3;
			break;
		case 4:
			disc = 45;
			molti = 5;
			break;
		case 5:
			disc = 65;
			molti = 8;
			break;
		}

		t_note1.text = Singleton<DIC>.Instance.LMan.getString("level_info")
				+ Environment.NewLine
				+ "<b>" + load_interface.PlayerInGameData.PlayeringameInformations.fortress_level+"</b>"
				+ Environment.NewLine
				+ Singleton<DIC>.Instance.LMan.getString("level_discount_inv").Replace("[sconto]", disc.ToString()).Replace("[molti]", molti.ToString());
		t_note2.text = Singleton<DIC>.Instance.LMan.getString("alert_inv_remove");
		// Old rows are destroyed before new ones are made; Destroy takes effect at the end of the
		// frame, so the old children still exist until then.
		foreach(Transform item in GameObject.Find("p_list_investment").transform) {
			Destroy(item.gameObject);
		}
		// One row per configured investment; each gets industryvalue and the money from the latest
		// Check_Investment reply, so those values are whatever those requests last stored.
		foreach(Investiment investimentsINFO in load_interface.InvestimentsConfig.investiments.investiment) {
			rowObject = Instantiate(Investiment_Prefab);
			investmentRow = rowObject.GetComponent<Investment_Controller>();
			// A prefab without Investment_Controller stops the loop and leaves the rows created so
			// far.
			if (investmentRow == null) {
				Debug.LogError("Npc Controll errore");
				return;
			}
			investmentRow.Init(investimentsINFO, industryvalue, investmentOnCity.money, disc, molti);
		}

	}
	/// <summary>
	/// Starts from true and each rule can only clear it: own city, own family, battle limit,
	/// fortress. The limit uses a strict comparison, so with max_battle 5 attacking is still
	/// allowed at 5 battles and blocked at 6. Only the limit branch shows t_nowar and hides the
	/// button itself; Show applies the returned value.
	/// </summary>
	public bool checkAttack() {
		checkAcctack = true;

		int number_attack = Robot.Instance().numberOfBattle;
		int max_attack = load_interface.PlayerInGameData.PlayeringameInformations.max_battle;
		t_conquest_limit.gameObject.SetActive(true);
		t_conquest_limit.text = string.Empty;
		if(data_original.propertyplayer_id == load_interface.PlayerLogged.player_id) {
			checkAcctack = false;
		}
		if(data_original.propertyplayer_family_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id) {
			checkAcctack = false;
		}
		if(max_attack < number_attack) {
			checkAcctack = false;
			t_conquest_limit.gameObject.SetActive(true);
			t_conquest_limit.text = Singleton<DIC>.Instance.LMan.getString("t_nowar");
			b_conquest.gameObject.SetActive(false);
		}
		else {
			t_conquest_limit.gameObject.SetActive(false);
		}
		if(data_original.point == 30) {
			checkAcctack = false;
		}
		return checkAcctack;
	}

	/// <summary>
	/// Asks the server for the state at the object's coordinates. A positive timetoretake is shown
	/// as hours:minutes:seconds, e.g. 3725 becomes 01:02:05, and hides the conquest button.
	/// </summary>
	public void Check_rowstate() {
		StartCoroutine( _GetStateCity((int _status) => {
			if(_status != 0) {
				if(_getdatarowstate.timetoretake > 0) {
					t_conquest_limit.gameObject.SetActive(true);
					t_conquest_limit.text = Singleton<DIC>.Instance.LMan.getString("t_protect").Replace("%1", string.Format("{0:00}:{1:00}:{2:00}",_getdatarowstate.timetoretake / 3600, (_getdatarowstate.timetoretake/60) % 60, _getdatarowstate.timetoretake % 60));
					b_conquest.gameObject.SetActive(false);
				}

				// "n0" groups thousands with the current culture's separator; where that is a
				// comma the replace turns 12345 into "12.345".
				t_info.text = Singleton<DIC>.Instance.LMan.getString("show_city_population")+ Environment.NewLine + "<b>"+ _getdatarowstate.population.ToString("n0").Replace(",",".") + " (" + _getdatarowstate.percentage.ToString() + "%)</b>";
				int percent = 56;
				// Males are 56 percent in integer math and females the remainder, e.g. 1000 gives
				// 560 and 440. population * 56 is computed in int, so it stays exact only below
				// about 38 million.
				int males = _getdatarowstate.population * percent / 100;
				int females = _getdatarowstate.population - males;
				t_infoM.text = "M"+ Environment.NewLine + "<b>"+ males.ToString("n0").Replace(",",".") + "</b>";
				t_infoF.text = "F"+ Environment.NewLine + "<b>"+ females.ToString("n0").Replace(",",".") + "</b>";
				// For point above 6 a noble count is added from data_original.population, not from
				// the server's figure: population 50000 gives 50000 * 0.2 / 100 = 100.
				if(data_original.point > 6) {
					t_info.text = t_info.text + Environment.NewLine + Singleton<DIC>.Instance.LMan.getString("population_noble")+ Environment.NewLine + "<b>"+ (data_original.population * 0.2 / 100d).ToString("n0").Replace(",",".") + "</b>";
				}
			}
		}));
		StopCoroutine("_GetStateCity");
	}
	/// <summary>
	/// Sends the object's x and y with the player id to GetInDataMap. If the body is null the
	/// callback gets 0 and _getdatarowstate keeps its previous value.
	/// </summary>
	private IEnumerator _GetStateCity(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		DataRowState _request = new DataRowState();
		_request.x = data_original.x;
		_request.y = data_original.y;
		_request.player_id = load_interface.PlayerLogged.player_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetInDataMap"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					_getdatarowstate = JsonConvert.DeserializeObject<GetDataRowState>(request.Response.DataAsText);
					doned = 1;
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Every industry tile is first reset to hidden, black and its base label; this is needed
	/// because show_element appends ": number" to the current label, and without the reset each
	/// Show would add another suffix.
	/// </summary>
	public void Check_Industries() {
		Text t_description_industry = GameObject.Find("t_description_industry").GetComponent<Text>();
		t_description_industry.text = Singleton<DIC>.Instance.LMan.getString("t_industries");

		hidden_element("59", Singleton<DIC>.Instance.LMan.getString("t1_auction_house"));
		hidden_element("874", Singleton<DIC>.Instance.LMan.getString("t2_auction_house"));
		hidden_element("875", Singleton<DIC>.Instance.LMan.getString("t3_auction_house"));
		hidden_element("876", Singleton<DIC>.Instance.LMan.getString("t4_auction_house"));
		hidden_element("877", Singleton<DIC>.Instance.LMan.getString("t5_auction_house"));
		hidden_element("878", Singleton<DIC>.Instance.LMan.getString("t6_auction_house"));
		hidden_element("1200", Singleton<DIC>.Instance.LMan.getString("t7_auction_house"));
		hidden_element("1201", Singleton<DIC>.Instance.LMan.getString("t8_auction_house"));
		// The reply shows each owned industry and sums its power: powers 25 and 12 give 37 / 10 +
		// 1 = 4 in integer math. With no industries the investment button is hidden.
		StartCoroutine( GoCheck_Industries((int status) => {
			if(status != 0) {
				industryvalue = 0;
				foreach (Player_Industry_Row item in playerIndustry.industry) {
					show_element(item.object_id.ToString(), item.number);
					industryvalue = industryvalue + item.power;
				}
				industryvalue = industryvalue / 10 +1;
				if(playerIndustry.industry.Count == 0) {
					b_investment.gameObject.SetActive(false);
				} else {
					b_investment.gameObject.SetActive(true);
				}
			}
		}));
		StopCoroutine("GoCheck_Industries");
	}
	/// <summary>
	/// Requests the player's industries for this city in the current language and stores the parsed
	/// reply in playerIndustry.
	/// </summary>
	private IEnumerator GoCheck_Industries(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_Player_Industry _request = new Get_Player_Industry();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		_request.language_id = Singleton<DIC>.Instance.language_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetPlayerIndustry"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					doned = 1;
					playerIndustry = JsonConvert.DeserializeObject<Player_Industry>(request.Response.DataAsText);
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// The tile group is found by its scene path, which requires it to be active; the tiles are
	/// found with transform.Find, which also returns inactive children, so hidden tiles can be
	/// found again later.
	/// </summary>
	private void hidden_element(string element, string text) {
		GameObject ui_industry = GameObject.Find("grp_city/p_farm/grp_farm").transform.Find("i_" + element).gameObject;
		Image industry = ui_industry.GetComponent<Image>();
		industry.color = Color.black;
		Text t_industry = industry.transform.Find("t_" + element).GetComponent<Text>();
		t_industry.text = text;
		ui_industry.gameObject.SetActive(false);
	}
	/// <summary>
	/// Every object_id in the reply needs a child named "i_" plus that id under grp_farm; otherwise
	/// Find returns null and the next access throws.
	/// </summary>
	private void show_element(string element, int number) {
		GameObject ui_industry = GameObject.Find("grp_city/p_farm/grp_farm").transform.Find("i_" + element).gameObject;
		Image industry = ui_industry.GetComponent<Image>();
		industry.color = Color.white;
		Text t_industry = industry.transform.Find("t_" + element).GetComponent<Text>();
		t_industry.text = t_industry.text + ": " + number.ToString();
		ui_industry.gameObject.SetActive(true);
	}
	/// <summary>
	/// A reply whose doned field is 0 hides the info button; when the request fails the button
	/// keeps its previous state.
	/// </summary>
	public void check_info() {
		StartCoroutine( GetInfoCity((int status) => {
			if(status != 0) {
				if(infoObject.doned == 0) {
					b_info.gameObject.SetActive(false);
				} else {
					b_info.gameObject.SetActive(true);
				}
			}
		}));
		StopCoroutine("GetInfoCity");
	}
	/// <summary>
	/// Requests the descriptive info for the object in the current language; the parsed result
	/// replaces infoObject.
	/// </summary>
	private IEnumerator GetInfoCity(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_Info _request = new Get_Info();
		_request.language_id = Singleton<DIC>.Instance.language_id;
		_request.city_id = data_original.object_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_ObjectInfo"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					infoObject = JsonConvert.DeserializeObject<InfoObject>(request.Response.DataAsText);
					doned = 1;
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Fills the info popup from infoObject, so check_info's reply must have arrived first.
	/// ForceUpdateCanvases brings layout up to date before the description's anchored position is
	/// set. At the end the main panel is hidden while the popup stays open.
	/// </summary>
	public void show_info() {
		p_info.SetActive(true);
		t_info_link.text = Singleton<DIC>.Instance.LMan.getString("t_www_info");
		t_name.text = data_original.description;
		t_description.text = infoObject.description;
		string url;
		RectTransform t_rect_t_description = t_description.GetComponent<RectTransform>();
		Canvas.ForceUpdateCanvases();
		t_rect_t_description.anchoredPosition = new Vector2(0f, -4000f);
			// Each non-empty photo address starts a download whose callback turns the texture into
			// a sprite with a centred pivot and 100 pixels per unit; the click handler reads the
			// infoObject field when clicked, not when added.
			if(infoObject.photo1 != string.Empty) {
				p_image_1.SetActive(true);
				url = infoObject.photo1;
				i_image_1.onClick.RemoveAllListeners();
				i_image_1.onClick.AddListener(() => {this.show_image1(infoObject.photo1);});
				HTTPRequest request = new HTTPRequest(new Uri(url), (req, response) => {
					Rect rec = new Rect(0, 0, response.DataAsTexture2D.width, response.DataAsTexture2D.height);
					Sprite spriteToUse = Sprite.Create(response.DataAsTexture2D, rec, new Vector2(0.5f,
						0.5f), 100);
					i_photo_1.sprite = spriteToUse;
				});

				request.Send();
			} else {
				p_image_1.SetActive(false);
			}
			if(infoObject.photo2 != string.Empty) {
				p_image_2.SetActive(true);
				url = infoObject.photo2;
				i_image_2.onClick.RemoveAllListeners();
				i_image_2.onClick.AddListener(() => {this.show_image2(infoObject.photo2);});
				HTTPRequest request = new HTTPRequest(new Uri(url), (req, response) => {
					Rect rec = new Rect(0, 0, response.DataAsTexture2D.width, response.DataAsTexture2D.height);
					Sprite spriteToUse = Sprite.Create(response.DataAsTexture2D, rec, new Vector2(0.5f,
						0.5f), 100);
					i_photo_2.sprite = spriteToUse;
				});

				request.Send();
			} else {
				p_image_2.SetActive(false);
			}
		// An empty link disables the web button; Link keeps its previous value in that case.
		if(infoObject.link1 != string.Empty) {
			b_www.interactable = true;
			Link = infoObject.link1;
		} else {
			b_www.interactable = false;
		}
		this.gameObject.SetActive(false);
	}
	public void go_www() {
		Application.OpenURL(Link);
	}
	public void close_info() {
		p_info.SetActive(false);
	}

		/// <summary>
		/// Opens the large image view at once and fills it when the download callback runs;
		/// show_image2 does the same.
		/// </summary>
		public void show_image1(string url) {
			print(url);
			ui_show_image.gameObject.SetActive(true);
			new HTTPRequest(new Uri(url), (request, response) => {
				Rect rec = new Rect(0, 0, response.DataAsTexture2D.width, response.DataAsTexture2D.height);
				Sprite spriteToUse = Sprite.Create(response.DataAsTexture2D, rec, new Vector2(0.5f,
					0.5f), 100);
				i_igame_max.sprite = spriteToUse;
			}).Send();
		}
		public void show_image2(string url) {
			ui_show_image.gameObject.SetActive(true);
			new HTTPRequest(new Uri(url), (request, response) => {
				Rect rec = new Rect(0, 0, response.DataAsTexture2D.width, response.DataAsTexture2D.height);
				Sprite spriteToUse = Sprite.Create(response.DataAsTexture2D, rec, new Vector2(0.5f,
					0.5f), 100);
				i_igame_max.sprite = spriteToUse;
			}).Send();
		}
		public void hidden_image() {
			ui_show_image.gameObject.SetActive(false);
		}
	/// <summary>
	/// Labels are set to "0" before the request, so a failed request leaves zeros instead of
	/// another city's figures. The emblems come from the logged-in player's own data.
	/// </summary>
	public void Check_Investment() {
		Text t_investiment = GameObject.Find("t_investiment").GetComponent<Text>();
		t_investiment.text = Singleton<DIC>.Instance.LMan.getString("t_investiment");
		Text t_earn = GameObject.Find("t_earn").GetComponent<Text>();
		t_earn.text = Singleton<DIC>.Instance.LMan.getString("t_earn");
		Text t_sum = GameObject.Find("t_sum").GetComponent<Text>();
		t_sum.text = "0";
		Text t_personal = GameObject.Find("t_personal").GetComponent<Text>();
		t_personal.text = "0";
		Text t_family = GameObject.Find("t_family").GetComponent<Text>();
		t_family.text = "0";
		Image i_personalemblem = GameObject.Find("i_personal").GetComponent<Image>();
		i_personalemblem.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png", string.Empty));
		Image i_familyemblem = GameObject.Find("i_family").GetComponent<Image>();
		i_familyemblem.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
		StartCoroutine( GoCheck_Investment((int status) => {
			if(status != 0) {
				// Money is shown divided by 240 in integer math: 4800 shows "4", wait, 4800 / 240
				// = 20, and anything below 240 shows "0". The delete button appears only for money
				// above 0.
				t_sum.text = (investmentOnCity.money / 240).ToString("n0").Replace(",",".");
				t_personal.text = investmentOnCity.reputation_personal.ToString();
				t_family.text = investmentOnCity.reputation_family.ToString();
				if(investmentOnCity.money > 0) {
					b_delete_investment.gameObject.SetActive(true);
				} else {
					b_delete_investment.gameObject.SetActive(false);
				}
			}
		}));
		StopCoroutine("GoCheck_Investment");
	}

	private IEnumerator GoCheck_Investment(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_Investment_OnCity _request = new Get_Investment_OnCity();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetPlayerInvestmentOnCity"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					doned = 1;
					investmentOnCity = JsonConvert.DeserializeObject<Investment_OnCity>(request.Response.DataAsText);
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Stores the chosen plan so Confirm_yes_plan can send it after the player agrees.
	/// </summary>
	public void Confirm_plan(Investiment data) {
		_data = data;
		p_confirm_plan.SetActive(true);
		t_confirm_text.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_investment");

	}

	/// <summary>
	/// On success the dialogs close, the investment summary is reloaded for this city and the
	/// player's money is refreshed.
	/// </summary>
	public void Confirm_yes_plan() {
		StartCoroutine( GoPut_Investment((int status) => {
			if(status != 0) {
				p_confirm_plan.SetActive(false);
				p_investment.SetActive(false);
				Check_Investment();
				Singleton<load_interface>.Instance.GetPlayerMoney(load_interface.PlayerLogged.player_id);
			}
		}));
		StopCoroutine("GoPut_Investment");
	}
	/// <summary>
	/// Sends the plan's money converted with Convert.ToInt32, which throws when the value does not
	/// fit an int. A null body gives the callback 0, so its success branch is skipped.
	/// </summary>
	private IEnumerator GoPut_Investment(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Put_Investment_OnCity _request = new Put_Investment_OnCity();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		_request.money = System.Convert.ToInt32(_data.money);
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/PutPlayerInvestmen_OnCity"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					doned = 1;
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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

	public void Confirm_no_plan() {
		p_confirm_plan.SetActive(false);
	}
	public void Close_p_investment() {
		p_investment.gameObject.SetActive(false);
	}

	public void Retire_Investment() {
		ui_confirm_delete_investment.SetActive(true);
		t_text_delete_investment.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_delete_investment");
	}

	/// <summary>
	/// Withdraws the player's investment in this city and, on success, reloads the summary and
	/// money like Confirm_yes_plan.
	/// </summary>
	public void confirm_retire_investment() {
		StartCoroutine( GoRetire_Investment((int status) => {
			if(status != 0) {
				ui_confirm_delete_investment.SetActive(false);
				Check_Investment();
				Singleton<load_interface>.Instance.GetPlayerMoney(load_interface.PlayerLogged.player_id);
			}
		}));
		StopCoroutine("GoRetire_Investment");
	}
	private IEnumerator GoRetire_Investment(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Retire_Investment_OnCity _request = new Retire_Investment_OnCity();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/RetirePlayerInvestmen_OnCity"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					doned = 1;
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	public void close_retire_investment() {
		ui_confirm_delete_investment.SetActive(false);
	}

	/// <summary>
	/// Titles come from "obj_" keys and counts start at "0" until Get_Inventory's reply fills them.
	/// With sabotagecount 0 the last two items are greyed out and disabled; the inventory reply
	/// applies the same rule again.
	/// </summary>
	public void open_sabotage() {
		p_sabotage.gameObject.SetActive(true);
		t_description_sabotage.text = Singleton<DIC>.Instance.LMan.getString("show_city_sabotage");

		t881.text = "<b>" + Singleton<DIC>.Instance.LMan.getString("obj_881") + "</b>" + Environment.NewLine +	Singleton<DIC>.Instance.LMan.getString("obj_881_info");
		q881.text = "0";
		t882.text = "<b>" + Singleton<DIC>.Instance.LMan.getString("obj_882") + "</b>" + Environment.NewLine +	Singleton<DIC>.Instance.LMan.getString("obj_882_info");
		q882.text = "0";
		t883.text = "<b>" + Singleton<DIC>.Instance.LMan.getString("obj_883") + "</b>" + Environment.NewLine +	Singleton<DIC>.Instance.LMan.getString("obj_883_info");
		q883.text = "0";
		t884.text = "<b>" + Singleton<DIC>.Instance.LMan.getString("obj_884") + "</b>" + Environment.NewLine +	Singleton<DIC>.Instance.LMan.getString("obj_884_info");
		q884.text = "0";
		t885.text = "<b>" + Singleton<DIC>.Instance.LMan.getString("obj_885") + "</b>" + Environment.NewLine +	Singleton<DIC>.Instance.LMan.getString("obj_885_info");
		q885.text = "0";
		Get_Inventory();
		if(load_interface.PlayerLogged.sabotagecount == 0) {
			t884.color = Color.gray;
			o884.interactable = false;
			t885.color = Color.gray;
			o885.interactable = false;
			t_eventcheck.text = Singleton<DIC>.Instance.LMan.getString("event_check");
		}
	}

	public void close_sabotage() {
		p_sabotage.gameObject.SetActive(false);
	}

	/// <summary>
	/// One unit of the item is removed from the inventory first. Items 881 to 883 send a type 1
	/// change and switch the matching map icon on at once, without waiting for the server. Items
	/// 884 and 885 send type 5, schedule end_attack after 10 seconds, spawn the attack prefab at
	/// the city's map position, close the panels and spend one sabotagecount, which is saved.
	/// </summary>
	public void choose_sabotage(int object_id) {
		_object_id = object_id;
		_city_id = data_original.object_id;
		CityMap_Controller mapcontroller = GameObject.Find("obj_" + data_original.object_id).GetComponent<CityMap_Controller>();
		Vector2 cityPosition = new Vector2(mapcontroller.original_data.x, mapcontroller.original_data.y);
		Remove_Item_Inventory(object_id);
		switch(object_id) {
		case 881:
		case 882:
		case 883:
			StartCoroutine( GoChangeEnvironment(1, object_id,(int status) => {
				if (status != 0) {
				}
			}));
			if(object_id == 881) {
				mapcontroller.i_incendi.gameObject.SetActive(true);
			}
			if(object_id == 882) {
				mapcontroller.i_peste.gameObject.SetActive(true);
			}
			if(object_id == 883) {
				mapcontroller.i_sommossa.gameObject.SetActive(true);
			}
			break;
		case 884:
			StartCoroutine( GoChangeEnvironment(5, object_id,(int status) => {
				if (status != 0) {
				}
			}));
			Invoke("end_attack", 10);
			GameObject papalArmy = Instantiate(attackPrefab);
			Force_Attack_Controller papalAttack = papalArmy.GetComponent<Force_Attack_Controller>();
			papalAttack.Init(cityPosition, object_id);
			close_sabotage();
			this.gameObject.SetActive(false);
			load_interface.PlayerLogged.sabotagecount = load_interface.PlayerLogged.sabotagecount -1;
			Singleton<load_interface>.Instance.SaveData(load_interface.PlayerLogged);
			break;
		case 885:
			StartCoroutine( GoChangeEnvironment(5, object_id,(int status) => {
				if (status != 0) {
				}
			}));
			Invoke("end_attack", 10);
			GameObject imperialArmy = Instantiate(attackPrefab);
			Force_Attack_Controller imperialAttack = imperialArmy.GetComponent<Force_Attack_Controller>();
			imperialAttack.Init(cityPosition, object_id);
			close_sabotage();
			this.gameObject.SetActive(false);
			load_interface.PlayerLogged.sabotagecount = load_interface.PlayerLogged.sabotagecount -1;
			Singleton<load_interface>.Instance.SaveData(load_interface.PlayerLogged);
			break;
		}
	}
	/// <summary>
	/// Called by name through Invoke, so the method name has to stay "end_attack". It marks the
	/// city as unowned in the map object's local data, hides its owner symbol and reputation icon
	/// and shows the fire icon.
	/// </summary>
	public void end_attack() {
		CityMap_Controller mapcontroller = GameObject.Find("obj_" + _city_id).GetComponent<CityMap_Controller>();
		mapcontroller.i_incendi.gameObject.SetActive(true);
		mapcontroller.original_data.propertyplayer_family_emblem = string.Empty;
		mapcontroller.original_data.propertyplayer_family_id = 0;
		mapcontroller.original_data.propertyplayer_family_name = string.Empty;
		mapcontroller.original_data.propertyplayer_id = 0;
		mapcontroller.original_data.propertyplayer_name = string.Empty;
		mapcontroller.original_data.propertyplayer_simbol = string.Empty;
		mapcontroller.i_playersimbol.gameObject.SetActive(false);
		mapcontroller.i_reputationplayer.gameObject.SetActive(false);
	}
	/// <summary>
	/// A move of qta -1 for the player removes one unit of the item; city and store ids are 0.
	/// </summary>
	public void Remove_Item_Inventory(int object_id) {
		Move_Stock _move = new Move_Stock();
		_move.city_id = 0;
		_move.store_id = 0;
		_move.object_id = object_id;
		_move.player_id = load_interface.PlayerLogged.player_id;
		_move.qta = -1;
		_move.buy_price = 0;
		_move.sell_price = 0;
		list.listStock.Add(_move);
		StartCoroutine( Send_Stock_Move((int status) => {
			if(status != 0) {
				close_sabotage();
				this.gameObject.SetActive(false);
			}
		}));
		// Clearing right after StartCoroutine is safe for the request, because StartCoroutine runs
		// the coroutine up to its first yield, and the list is serialized before that yield.
		StopCoroutine("Send_Stock_Move");
		list.listStock.Clear();
	}

	/// <summary>
	/// listItem is set to null before the request. The reply first disables every item button and
	/// then enables only the items held, also writing their quantities; items not held keep the
	/// counts set by open_sabotage.
	/// </summary>
	public void Get_Inventory() {
		listItem = null;
		i881 = 0;
		i882 = 0;
		i883 = 0;
		i884 = 0;
		i885 = 0;
		StartCoroutine( get_listItem((int status) => {
			if(status != 0) {
				o881.interactable = false;
				o882.interactable = false;
				o883.interactable = false;
				o884.interactable = false;
				o885.interactable = false;
				foreach (Item_Stock _item in listItem.List_Item) {
					if(_item.object_id == 881  ) {
						q881.text =_item.qta.ToString();
						o881.interactable = true;
					}
					if(_item.object_id == 882  ) {
						q882.text =_item.qta.ToString();
						o882.interactable = true;
					}
					if(_item.object_id == 883  ) {
						q883.text =_item.qta.ToString();
						o883.interactable = true;
					}
					if(_item.object_id == 884  ) {
						q884.text =_item.qta.ToString();
						o884.interactable = load_interface.PlayerLogged.sabotagecount != 0;
					}
					if(_item.object_id == 885  ) {
						q885.text =_item.qta.ToString();
						o885.interactable = load_interface.PlayerLogged.sabotagecount != 0;
					}
				}
			}
		}));
		StopCoroutine("get_listItem");
	}

	/// <summary>
	/// Asks for the player's inventory in the current language; the body is parsed without a null
	/// check.
	/// </summary>
	private IEnumerator get_listItem(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_ListItem _request = new Get_ListItem();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.language_id = Singleton<DIC>.Instance.language_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_Inventory"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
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
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Posts the whole list as one move batch; the callback gets 1 on any successful response.
	/// </summary>
	private IEnumerator Send_Stock_Move(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		string serialized =JsonConvert.SerializeObject(list);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/MoveList_Move_Stock"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Sliders are set to 0 and check_cost reads the rows' _cost as they stand. The garrison rows
	/// are reset and rebuilt only after GetDefenceInCity has filled _reinforce, because both row
	/// sets start from those amounts. The labels and emblems are set without waiting for the reply.
	/// </summary>
	public void Open_Confirm_Base() {
		p_confirm_base.gameObject.SetActive(true);

		p14.s_value.value = 0;
		p23.s_value.value = 0;
		p15.s_value.value = 0;
		p24.s_value.value = 0;
		p16.s_value.value = 0;
		p25.s_value.value = 0;
		p22.s_value.value = 0;
		p27.s_value.value = 0;
		o894.s_value.value = 0;
		o950.s_value.value = 0;
		o917.s_value.value = 0;
		o928.s_value.value = 0;
		check_cost();
		StartCoroutine(GetDefenceInCity((int status) => {
			if(status != 0) {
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
				GetDefenceForce(data_original.point);
				// The rows start from the garrison's amounts, so they are made once those are in.
				get_player_force2();
				get_player_inventory();
			}
		}));
		StopCoroutine("GetDefenceInCity");
		t_reinforce_description.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_description");
		t_reinforce_incity.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_guarnigione_descrizione");
		t_reinforce_tocity.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_force_descrizione");
		t_earreinforce.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_earn");
		t_costreinforce.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_cost");
		t_levelfortress.text = Singleton<DIC>.Instance.LMan.getString("t_reinforce_fortress");
		t_ft_confirm.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_send_troop");
		t_ft_costi.text = Singleton<DIC>.Instance.LMan.getString("t_cost_minus");
		t_ft_perdite.text = Singleton<DIC>.Instance.LMan.getString("t_lost_minus");
		i_playerreinforce.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png", string.Empty));
		i_familyreinforce.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
	}

	/// <summary>
	/// Mode 0 with every quantity and point at 0 reads the reinforcement already in the city;
	/// isend_reinforcement uses the same endpoint with mode 1 to add troops.
	/// </summary>
	private IEnumerator GetDefenceInCity(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Npc_Reinforcement _request = new Npc_Reinforcement();
		_request.mode = 0;
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		_request.p14 = 0;
		_request.p15 = 0;
		_request.p16 = 0;
		_request.p22 = 0;
		_request.p23 = 0;
		_request.p24 = 0;
		_request.p25 = 0;
		_request.p27 = 0;
		_request.o894 = 0;
		_request.o950 = 0;
		_request.o917 = 0;
		_request.o928 = 0;
		_request.family_point = 0;
		_request.personal_point = 0;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/PutForce_Reinforcement"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{
				_reinforce = JsonConvert.DeserializeObject<Npc_Reinforcement>(request.Response.DataAsText);
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	public void Close_Confirm_Base() {
		p_confirm_base.gameObject.SetActive(false);
	}
	/// <summary>
	/// Size 0 is treated as 1. Every level config with that size sets center and center_percent and
	/// adds one row per profession with qta equal to its quantity times
	/// data_original.population_old, e.g. 3 and 200 give 600. With no match center stays 0 and only
	/// the four item rows below are shown.
	/// </summary>
	public void GetDefenceForce(int cityvalue) {
		if ( cityvalue == 0 ) {
			cityvalue = 1;
		}
		defenceForce.center = 0;
		defenceForce.center_percent = 0;
		defenceForce.cityvalue = cityvalue;
		defenceForce.list.Clear();

		foreach (Level_Config _item in load_interface.DefenceConfig.level_config) {
			if(_item.size == cityvalue) {
				defenceForce.center = _item.center;
				defenceForce.center_percent = _item.center_percent;
				defenceForce.cityvalue = _item.size;
				foreach (Profession p in _item.professions)
				{
					defenceForce.list.Add( new force_defence_row{ profession_id = p.id, qta = ( p.qta * data_original.population_old )} );
				}
			}
		}
		// Only professions 14, 15, 16, 22, 23, 24, 25 and 27 have rows; any other id in the config
		// is skipped.
		foreach (force_defence_row _item in defenceForce.list) {
			if(_item.profession_id == 14) {
				c14.show_simple(14, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p14, 0);
			}
			if(_item.profession_id == 23) {
				c23.show_simple(23, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p23, 0);
			}
			if(_item.profession_id == 15) {
				c15.show_simple(15, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p15, 0);
			}
			if(_item.profession_id == 24) {
				c24.show_simple(24, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p24, 0);
			}
			if(_item.profession_id == 16) {
				c16.show_simple(16, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p16, 0);
			}
			if(_item.profession_id == 25) {
				c25.show_simple(25, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p25, 0);
			}
			if(_item.profession_id == 22) {
				c22.show_simple(22, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p22, 0);
			}
			if(_item.profession_id == 27) {
				c27.show_simple(27, _item.qta, Singleton<DIC>.Instance.LMan.getString("rprofession_id_" + _item.profession_id), _reinforce.p27, 0);
			}
		}
		s894.show_simple(27, 0,"stores/detail/oggetti casse-armi", _reinforce.o894, 894);
		s950.show_simple(27, 0,"stores/detail/oggetti casse-armi3", _reinforce.o950, 950);
		s917.show_simple(27, 0,"stores/detail/oggetti casse-armi4", _reinforce.o917, 917);
		s928.show_simple(27, 0,"stores/detail/oggetti casse-armi6", _reinforce.o928, 928);
	}
	/// <summary>
	/// Copies each of the player's troop types into the matching p row together with the amount
	/// already reinforced; types without a row are ignored.
	/// </summary>
	public void get_player_force2(){
		StartCoroutine( get_player_force2((int status) =>{
			if(status != 0) {
				foreach (Npc_Force_Player _fp in playerForce.Force_player) {
					if(_fp.profession_id == 14) {
						p14.FastInit(_fp, _reinforce.p14);
					}
					if(_fp.profession_id == 15) {
						p15.FastInit(_fp, _reinforce.p15);
					}
					if(_fp.profession_id == 16) {
						p16.FastInit(_fp, _reinforce.p16);
					}
					if(_fp.profession_id == 22) {
						p22.FastInit(_fp, _reinforce.p22);
					}
					if(_fp.profession_id == 23) {
						p23.FastInit(_fp, _reinforce.p23);
					}
					if(_fp.profession_id == 24) {
						p24.FastInit(_fp, _reinforce.p24);
					}
					if(_fp.profession_id == 25) {
						p25.FastInit(_fp, _reinforce.p25);
					}
					if(_fp.profession_id == 27) {
						p27.FastInit(_fp, _reinforce.p27);
					}
				}	
			}
		}));
		StopCoroutine("get_player_Force2");
	}
	/// <summary>
	/// Requests the logged-in player's troops and stores them in playerForce; a null body gives the
	/// callback 0.
	/// </summary>
	private IEnumerator get_player_force2(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_Force_player _request = new Get_Force_player();
		_request.player_id = load_interface.PlayerLogged.player_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/GetForce_Player"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				if(request.Response.DataAsText != null)
				{
					playerForce = JsonConvert.DeserializeObject<Npc_Force_player_List>(request.Response.DataAsText);
					doned = 1;
				}
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// ShowObject sets up each item row first, so items the player lacks still appear; the reply
	/// then fills the held ones with their stock and reinforced amount.
	/// </summary>
	public void get_player_inventory() {
		o894.ShowObject(894, "stores/detail/oggetti casse-armi");
		o950.ShowObject(950, "stores/detail/oggetti casse-armi3");
		o917.ShowObject(917, "stores/detail/oggetti casse-armi4");
		o928.ShowObject(928, "stores/detail/oggetti casse-armi6");
		StartCoroutine( get_inventoryItem((int status) => {
			if(status != 0) {
				foreach (Item_Stock _item in _listItem.List_Item) {
					if(_item.object_id == 894  ) {
						o894.FastObject(_item, _reinforce.o894);
					}
					if(_item.object_id == 950  ) {
						o950.FastObject(_item, _reinforce.o950);
					}
					if(_item.object_id == 917  ) {
						o917.FastObject(_item, _reinforce.o917);
					}
					if(_item.object_id == 928  ) {
						o928.FastObject(_item, _reinforce.o928);
					}
				}
			}
		}));
		StopCoroutine("get_inventoryItem");
	}
	private IEnumerator get_inventoryItem(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Get_ListItem _request = new Get_ListItem();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.language_id = Singleton<DIC>.Instance.language_id;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_Inventory"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				_listItem = JsonConvert.DeserializeObject<List_Item_Stock>(request.Response.DataAsText);
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
		/// Sums the cost of all twelve rows and divides by 240; the earnings follow from that in
		/// integer math. For example a total of 72000 gives cost 300, family points 1 + 300 / 120 =
		/// 3 and personal points 3 + 300 / 60 = 8. Totals below 240 give cost 0, which disables the
		/// send button.
		/// </summary>
		public void check_cost() {
			cost = p14._cost + p15._cost + p16._cost + p22._cost + p23._cost + p24._cost + p25._cost + p27._cost + o894._cost + o950._cost + o917._cost + o928._cost;
			cost = cost / 240;
			t_costmoneyreinforce.text = cost.ToString("n0").Replace(",",".");
			familyearn = 1 + cost / 120;
			personalearn = 3 + cost / 60;
			t_earnreputation_reinforce.text = personalearn.ToString("n0").Replace(",",".");
			t_earnfamily_reinforce.text = familyearn.ToString("n0").Replace(",",".");
			if(cost <= 0) {
				b_sendreinforce.interactable = false;
			} else {
				b_sendreinforce.interactable = true;
			}
	}

	/// <summary>
	/// On success the form is opened again, which zeroes the sliders and reloads garrison, troops
	/// and items.
	/// </summary>
	public void send_reinforcement() {
		StartCoroutine( isend_reinforcement((int status) => {
			if(status != 0) {
				Open_Confirm_Base();
			}
		}));
		StopCoroutine("isend_reinforcement");
	}
	/// <summary>
	/// Mode 1 sends the quantities now chosen in each row and the points from the latest
	/// check_cost, so check_cost has to run after the last change to the rows.
	/// </summary>
	private IEnumerator isend_reinforcement(System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Npc_Reinforcement _request = new Npc_Reinforcement();
		_request.mode = 1;
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.city_id = data_original.object_id;
		_request.p14 = p14._qta;
		_request.p15 = p15._qta;
		_request.p16 = p16._qta;
		_request.p22 = p22._qta;
		_request.p23 = p23._qta;
		_request.p24 = p24._qta;
		_request.p25 = p25._qta;
		_request.p27 = p27._qta;
		_request.o894 = o894._qta;
		_request.o950 = o950._qta;
		_request.o917 = o917._qta;
		_request.o928 = o928._qta;
		_request.family_point = familyearn;
		_request.personal_point = personalearn;
		string serialized =JsonConvert.SerializeObject(_request);
		print(serialized);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/PutForce_Reinforcement"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Options are enabled by money divided by 240 in integer math: 10 or more for the first, 50 or
	/// more for the second. For example 3000 gives 12, enabling only the first.
	/// </summary>
	public void open_spionage() {
		ui_spionage.gameObject.SetActive(true);
		t_spionage_description.text = Singleton<DIC>.Instance.LMan.getString("spionage_description");
		t_c1.text = Singleton<DIC>.Instance.LMan.getString("spionage_description_c1");
		t_c2.text = Singleton<DIC>.Instance.LMan.getString("spionage_description_c2");
		int money = load_interface.PlayerInGameData.PlayeringameInformations.money;
		if(money / 240 < 50) {
			b_c2.interactable = false;
		} else {
			b_c2.interactable = true;
		}
		if(money / 240 < 10) {
			b_c1.interactable = false;
		} else {
			b_c1.interactable = true;
		}
	}
	public void close_spionage(){
		ui_spionage.gameObject.SetActive(false);
	}
	/// <summary>
	/// Mode 1 costs 5 and mode 2 costs 30, and any other mode costs 0. The charge is sent only
	/// after the action request succeeds; money is then refreshed and Robot checks for new
	/// messages.
	/// </summary>
	public void choose_spionage(int mode) {
		int money=0;
		if(mode == 1) {
			money = -5;
		}
		if(mode == 2) {
			money = -30;
		}
		StartCoroutine( PlayerRequestAction(mode, (int status) => {
			if(status != 0) {
				ui_spionage.gameObject.SetActive(false);
				StartCoroutine(Update_Money(money, "SPION", (int _status) => {
					if(_status != 0) {
						Singleton<load_interface>.Instance.GetPlayerMoney(load_interface.PlayerLogged.player_id);
						Robot.Instance().checkMessage();
					}
				}));
				StopCoroutine("Update_Money");
			}
		}));
		StopCoroutine("PlayerRequestAction");
	}

	private IEnumerator PlayerRequestAction(int mode, System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		PlayerActionReuqest _request = new PlayerActionReuqest();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.language_id = Singleton<DIC>.Instance.language_id;
		_request.city_id = data_original.object_id;
		_request.mode = mode;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Player_Action"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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
	/// Sends the amount multiplied by 240 with a code, so -5 becomes -1200.
	/// </summary>
	private IEnumerator Update_Money(int money, string code ,System.Action<int> callback){
		int doned = 0;
		Global globaldata = new Global();
		Update_Player_Money _request = new Update_Player_Money();
		_request.player_id = load_interface.PlayerLogged.player_id;
		_request.money = money * 240;
		_request.code = code;
		string serialized =JsonConvert.SerializeObject(_request);
		HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Update_PlayerMoney"), HTTPMethods.Post);
		request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
		request.AddField("request", serialized);
		request.Send();
		yield return StartCoroutine(request);
		switch(request.State)
		{
		case HTTPRequestStates.Finished:
			if(request.Response.IsSuccess)
			{	
				doned = 1;
				callback(doned);
			}
			else
			{
				Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",request.Response.StatusCode,request.Response.Message,request.Response.DataAsText));
			}
			break;
		case HTTPRequestStates.Error:
			Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace): "No Exception"));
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

	public void open_confirm_change_base() {
		ui_confirm_change_base.gameObject.SetActive(true);
		t_confirm_change_base.text = Singleton<DIC>.Instance.LMan.getString("t_confirm_change_home");
	}

	public void close_confirm_change_base() {
		ui_confirm_change_base.gameObject.SetActive(false);
	}

	/// <summary>
	/// Writes the new home city into both player records, saves the logged-in player's data, shows
	/// the base and updates the "t_base" label before closing the confirmation.
	/// </summary>
	public void ok_confirm_change_base() {
		load_interface.PlayerLogged.city_id = data_original.object_id;
		load_interface.PlayerLogged.city_name = data_original.description;
		load_interface.PlayerLogged.city_x = data_original.x;
		load_interface.PlayerLogged.city_y = data_original.y;
		load_interface.PlayerInGameData.PlayeringameInformations.city_id = data_original.object_id;
		load_interface.PlayerInGameData.PlayeringameInformations.city_name = data_original.description;
		load_interface.PlayerInGameData.PlayeringameInformations.city_x = data_original.x;
		load_interface.PlayerInGameData.PlayeringameInformations.city_y = data_original.y;
		Singleton<load_interface>.Instance.SaveData(load_interface.PlayerLogged);
		Singleton<GameController>.Instance.ShowBase();
		Text t_base = GameObject.Find("t_base").GetComponent<Text>();
		t_base.text = data_original.description;
		ui_confirm_change_base.gameObject.SetActive(false);
	}
}
