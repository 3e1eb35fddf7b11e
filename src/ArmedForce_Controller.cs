/*
 * Shows one armed-force row: the name, icon and free quantity of a profession, and in mode 0 two
 * bars with its movement power and cost taken from the loaded defence configuration. Init builds
 * the row from an Npc_Force_Player record. simple hides the bars and their labels, and show_simple
 * refills the icon, name and quantity from loose values, so it can be used without a record. The
 * mode field must be set before Init, since Init reads it.
 */
using UnityEngine;
using UnityEngine.UI;

public class ArmedForce_Controller : MonoBehaviour
{
	public Text t_description_armedforce;
	public Text t_available;
	public Image i_armedforce;
	public LevelBar i_forza_bar;
	public Text t_description_forza;
	public LevelBar i_costo_bar;
	public Text t_description_costo;
	public int mode;
	public Npc_Force_Player force { get; private set; }

	public void Init (Npc_Force_Player data)
	{
		this.name = "armed_" + data.profession_id.ToString ();
		GameObject canvas = GameObject.Find ("p_content_armedforce");
		this.gameObject.transform.SetParent (canvas.transform);
		this.gameObject.transform.position = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
		this.gameObject.transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		string sprite_path="";
		string code = "";

				// The sprite name is the record code lowercased, with two codes mapped to other
				// names: "CACCI" gives armedforces/caccia_on, and "ABC" gives armedforces/abc_on.
				code = data.code;
		if (data.code=="CACCI")
			code="caccia";
		if (data.code=="LANCI")
			code="lancie";
		sprite_path="armedforces/"+code.ToLower()+"_on";

	
		// The localisation key uses a two-digit id: 7 becomes "profession_id_07", while 14 stays
		// "profession_id_14".
		string idx = data.profession_id.ToString ();
		if (data.profession_id.ToString().Length == 1)
			idx = "0" + data.profession_id.ToString ();
		i_armedforce.sprite = Resources.Load<Sprite> (sprite_path);


		this.t_description_armedforce.text = DIC.Instance.LMan.getString ("profession_id_" + idx);
		// Free units are qta minus qta_in_use. "n0" groups thousands by the current culture and
		// commas are turned into dots, so 12345 shows as 12.345 where the group separator is a
		// comma.
		this.t_available.text = (data.qta - data.qta_in_use).ToString ("n0").Replace (",", ".");
		if (mode == 0) {
			this.t_description_forza.text = DIC.Instance.LMan.getString ("moviment_power");
			this.t_description_costo.text = DIC.Instance.LMan.getString ("moviment_cost");
			int power = 0;
			int cost = 0;
			i_costo_bar.maxValue = 30;
			i_forza_bar.maxValue = 20;
				// Each listed profession id reads a fixed slot of the forces array, from 14 at
				// slot 0 to 27 at slot 7; any other id leaves power and cost at 0 and both bars
				// are set to 0.
				switch (data.profession_id) {
				case 14:
					power = System.Convert.ToInt32 ( load_interface.DefenceConfigValue.type_objects.forces.force [0].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[0].cost);
				break;
				case 23:					
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[1].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[1].cost);
					break;
				case 15:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[2].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[2].cost);
					break;
				case 24:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[3].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[3].cost);
					break;
				case 16:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[4].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[4].cost);
					break;
				case 25:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[5].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[5].cost);
					break;
				case 22:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[6].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[6].cost);
					break;
				case 27:
					power = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[7].power);
					cost = System.Convert.ToInt32 (load_interface.DefenceConfigValue.type_objects.forces.force[7].cost);
					break;
				}
			i_forza_bar.CurrentValue = power;
			i_costo_bar.CurrentValue = cost;
		} 
	}
	public void simple()
	{
		this.i_forza_bar.gameObject.SetActive(false);
		this.t_description_forza.gameObject.SetActive(false);
		this.i_costo_bar.gameObject.SetActive(false);
		this.t_description_costo.gameObject.SetActive(false);
	}
	public void show_simple(int profession_id,int qta,string image,int qta_added,int object_id)
	{
		string idx = profession_id.ToString ();
		if (profession_id.ToString().Length == 1)
			idx = "0" + profession_id.ToString ();
		i_armedforce.sprite=Resources.Load<Sprite> (image);
		if (profession_id >0) this.t_description_armedforce.text=  DIC.Instance.LMan.getString ("profession_id_" + idx);
		// This runs after the profession lookup, so a positive object_id replaces the profession
		// name.
		if (object_id >0) this.t_description_armedforce.text=  DIC.Instance.LMan.getString ("obj_" + object_id);


		// The shown total includes the added units, and the added part follows in brackets: qta
		// 1000 with qta_added 500 shows 1.500 (500). A total of 0 turns the text red, anything
		// else white.
		this.t_available.text = (qta_added + qta).ToString ("n0").Replace (",", ".");
		if (qta_added > 0) this.t_available.text += " (" + qta_added.ToString ("n0").Replace (",", ".") + ")";
		if (qta_added + qta == 0) this.t_available.color=Color.red; else t_available.color=Color.white;
}
}
