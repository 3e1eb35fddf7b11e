/*
 * Drives one row of a battle screen where the player picks how many of a troop type or item to
 * send. A slider and a text field are kept in step. Init sets the row up for an attack, where each
 * change is checked through Battle.Instance().check_attack_Force(). FastInit and FastObject set it
 * up for reinforcements: each change stores the amount in _qta, prices it with check_cost into
 * _cost and asks InfoPanelController to recompute. Those three setups call reset first and then
 * replace the listeners added in code, so a reused row does not keep handlers from its previous
 * role.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;


public class Battle_Controller : MonoBehaviour {

	public Text t_description;
	public InputField i_field;
	public Slider s_value;
	public Image i_force;

	// information
	public Npc_Force_Player forcePlayer {get; private set;}
	/// <summary>
	/// objectPlayer is set only by FastObject, and forcePlayer only by Init and FastInit.
	/// textUpdate reads forcePlayer, so it must not run before one of those.
	/// </summary>
	public Item_Stock objectPlayer {get; private set;}

	/// <summary>
	/// _id and _type ("p" for troops, "o" for items) select the unit price in check_cost. _qta is
	/// the chosen amount and _cost its total price; both are written by the reinforcement handlers,
	/// and reset zeroes _cost only.
	/// </summary>
	public int _id;
	public string _type;
	public int _qta = 0;
	public int _cost = 0;

	// Init object
	public void Init(Npc_Force_Player data) {
		reset();

		forcePlayer = data; 
		// Available amount is stock minus what is in use, floored at zero. For example, qta 10
		// with 12 in use gives 0, which turns the row red and locks it below.
		int quantity = data.qta - data.qta_in_use;
		if (quantity < 0) {quantity = 0;}

		gameObject.name = "npc_"+data.profession_id;

		// n0 groups digits with the current culture's separator. Where that is a comma it becomes
		// a dot, so 12345 shows as 12.345.
		t_description.text = DIC.Instance.LMan.getString("profession_id_"+data.profession_id) + Environment.NewLine + "(<b>"+quantity.ToString("n0").Replace(",", ".")+"</b>)";
		s_value.minValue = 0;
		s_value.maxValue = quantity;
		s_value.value = 0;

		// The sprite's Resources path is itself looked up as a localized string under the
		// r-prefixed key.
		string image = DIC.Instance.LMan.getString("rprofession_id_"+data.profession_id);
		i_force.sprite = Resources.Load<Sprite>(image);

		s_value.gameObject.SetActive(true);
		s_value.onValueChanged.RemoveAllListeners();
		s_value.onValueChanged.AddListener(delegate {valueUpdate();});

		i_field.gameObject.SetActive(true);
		i_field.onEndEdit.RemoveAllListeners();
		i_field.onEndEdit.AddListener(delegate {textUpdate();});

		if (quantity == 0) {
			t_description.color = Color.red;

			s_value.interactable = false;
			i_field.interactable = false;
		}else{
			t_description.color = Color.white;

			s_value.interactable = true;
			i_field.interactable = true;
		}
	}

	// Text update
	public void textUpdate() {
		// An empty field or one that is not a whole number would make Convert.ToInt32 throw, so it is
		// treated as zero.
		if (IsNumeric(i_field.text) == false) {i_field.text = 0.ToString();}
		int value = Convert.ToInt32(i_field.text);

		// The cap is recomputed from forcePlayer rather than read from the slider, so it matches
		// what Init set up.
		int quantity = forcePlayer.qta - forcePlayer.qta_in_use;

		// Example: with 40 available, typing 55 leaves 40 in the field and on the slider. A signed
		// entry such as -5 parses and is set back to 0.
		if (value > quantity) {
			value = quantity;
			i_field.text = quantity.ToString();
		}
		if (value < 0) {
			value = 0;
			i_field.text = 0.ToString();
		}

		// The slider fires valueUpdate only when its value actually changes. The check below runs
		// either way, so retyping the current value still triggers it.
		s_value.value = value;

		// Controllo attacco
		Battle.Instance().check_attack_Force();
	}

	// Value update
	public void valueUpdate() {
		i_field.text = s_value.value.ToString();

		// Controllo attacco
		Battle.Instance().check_attack_Force();
	}

	// Reset
	public void reset() {
		// Every setup calls this first. Zeroing the slider can still fire whatever listener the
		// previous setup left attached, since the listeners are replaced only afterwards.
		s_value.value = 0;
		i_field.text = s_value.value.ToString();
		_cost = 0;
	}

	// Fast init (Rinforzi)
	public void FastInit(Npc_Force_Player data, int reinforce) {
		reset();

		forcePlayer = data; 

		if (reinforce > 0) {
			i_field.text = reinforce.ToString();
		}

		// Example: qta 10, 6 in use and reinforce 3 give a cap of 7, and the slider later starts
		// at 3.
		int quantity = data.qta - data.qta_in_use + reinforce;
		if (quantity < 0) {quantity = 0;}

		t_description.text = DIC.Instance.LMan.getString("profession_id_"+data.profession_id) + " (<b>"+quantity.ToString("n0").Replace(",", ".")+"</b>)";
		s_value.minValue = 0;
		s_value.maxValue = quantity;

		string image = DIC.Instance.LMan.getString("rprofession_id_"+data.profession_id);
		i_force.sprite = Resources.Load<Sprite>(image);

		s_value.gameObject.SetActive(true);
		s_value.onValueChanged.RemoveAllListeners();
		s_value.onValueChanged.AddListener(delegate {simplevalueUpdate();});

		i_field.gameObject.SetActive(true);
		i_field.onEndEdit.RemoveAllListeners();
		i_field.onEndEdit.AddListener(delegate {textFastUpdate();});

		if (quantity == 0) {
			t_description.color = Color.red;

			s_value.interactable = false;
			i_field.interactable = false;
		}else{
			t_description.color = Color.white;

			s_value.interactable = true;
			i_field.interactable = true;
		}
		
		_id = data.profession_id;
		_type = "p";

		// Set last: after maxValue, otherwise the slider would clamp it to the old range, and after
		// the listener and the row's id, so _qta and _cost hold the amount already in the city.
		s_value.value = reinforce;
	}

	// Text fast update
	public void textFastUpdate() {
		// Text that is not a whole number becomes zero.
		if (IsNumeric(i_field.text) == false) {i_field.text = 0.ToString();}
		int value = Convert.ToInt32(i_field.text);

		// The slider's cap from FastInit, which counts the reinforce amount already in the city.
		int quantity = (int)s_value.maxValue;

		if (value > quantity) {
			value = quantity;
			i_field.text = quantity.ToString();
		}
		if (value < 0) {
			value = 0;
			i_field.text = 0.ToString();
		}

		s_value.value = value;
		// _qta and _cost are set here as well, because the slider's listener does not fire when
		// the typed value equals its current value.
		_qta = value;

		_cost = check_cost(_id, _type, _qta);
		InfoPanelController.Instance().check_cost();
	}

	// Fast init object (Rinforzi)
	public void FastObject(Item_Stock data, int reinforce) {
		reset();

		objectPlayer = data; 

		t_description.color = Color.white;

		// The label count is data.qta alone, unlike FastInit's label, which includes reinforce.
		t_description.text = DIC.Instance.LMan.getString("obj_"+data.object_id) + " (<b>"+data.qta.ToString("n0").Replace(",", ".")+"</b>)";

		s_value.interactable = true;
		s_value.minValue = 0;
		// The object cap includes the reinforce amount; typed input below keeps to the same cap.
		s_value.maxValue = data.qta + reinforce;

		if (reinforce > 0) {
			i_field.text = reinforce.ToString();
		}

		// Items carry their own Resources path rather than a localized key.
		i_force.sprite = Resources.Load<Sprite>(data.image);

		s_value.gameObject.SetActive(true);
		s_value.onValueChanged.RemoveAllListeners();
		s_value.onValueChanged.AddListener(delegate {simplevalueUpdate();});

		i_field.gameObject.SetActive(true);
		i_field.onEndEdit.RemoveAllListeners();
		i_field.onEndEdit.AddListener(delegate {textFastObjectUpdate();});
		
		_id = data.object_id;
		_type = "o";
		s_value.value = reinforce; // set last, as in FastInit
	}

	// Show object
	public void ShowObject(int object_id, string image) {
		// Displays an item the player holds none of: red label, count 0 and a slider locked at
		// zero. The listeners and the input field are left as they were.
		t_description.color = Color.red;
		t_description.text = DIC.Instance.LMan.getString("obj_"+object_id) + " (<b>"+0+"</b>)";
		s_value.minValue = 0;
		s_value.maxValue = 0;

		s_value.value = 0;

		i_force.sprite = Resources.Load<Sprite>(image);
		s_value.interactable = false;
	}

	// Simple value update
	public void simplevalueUpdate() {
		_qta = (int)s_value.value;
		_cost = check_cost(_id, _type, _qta);
		// Called only after _cost is updated, so the info panel's recompute sees this row's new
		// total.
		InfoPanelController.Instance().check_cost();

		i_field.text = s_value.value.ToString();
	}

	// Text Object update
	public void textFastObjectUpdate() {
		// Same flow as textFastUpdate, capped by the slider maximum from FastObject. Text outside
		// the Int32 range fails IsNumeric too, so it becomes 0 rather than the cap.
		if (IsNumeric(i_field.text) == false) {i_field.text = 0.ToString();}
		int value = Convert.ToInt32(i_field.text);

		int quantity = (int)s_value.maxValue;

		if (value > quantity) {
			value = quantity;
			i_field.text = quantity.ToString();
		}
		if (value < 0) {
			value = 0;
			i_field.text = 0.ToString();
		}

		s_value.value = value;
		_qta = (int)s_value.value;
		_cost = check_cost(_id, _type, _qta);
		InfoPanelController.Instance().check_cost();
	}

	// Check cost
	public int check_cost(int id, string type, int qta) {
		// Result is unit price times amount. An id missing from the switches, or a type other than
		// "p" or "o", leaves the unit price at 0, so the row costs nothing.
		int cost = 0;

		if (type == "p") {
			// Check se truppa config
			switch(id) {
				// Each troop id maps to a fixed position in the configured forces list, so the
				// config's order must match. For example, if force[1].cost is 5, id 23 with qta 4
				// gives 20.
				case 14:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[0].cost);
				break;
				case 23:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[1].cost);
				break;
				case 15:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[2].cost);
				break;
				case 24:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[3].cost);
				break;
				case 16:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[4].cost);
				break;
				case 25:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[5].cost);
				break;
				case 22:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[6].cost);
				break;
				case 27:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.forces.force[7].cost);
				break;
			}
		}

		if (type == "o") {
			// Check se oggetto config
			switch(id) {
				// Item ids likewise map to fixed positions in the options list.
				case 894:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[5].cost);
				break;
				case 950:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[6].cost);
				break;
				case 917:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[8].cost);
				break;
				case 928:
					cost = Convert.ToInt32(load_interface.DefenceConfigValue.type_objects.options.option[9].cost);
				break;
			}
		}

		return cost * qta;
	}

	// Is numeric?
	public static bool IsNumeric(object Expression)
	{
		int retNum;

		// Whole numbers only, as Convert.ToInt32 reads them, so "1e3" or "1.5" are not numeric.
		bool isNum = Int32.TryParse(Convert.ToString(Expression), System.Globalization.NumberStyles.Integer, System.Globalization.NumberFormatInfo.InvariantInfo, out retNum );
		// Convert.ToString turns null into an empty string, which fails to parse, so null is not
		// numeric. Surrounding spaces and a leading sign are accepted.
		return isNum;
	}
}
