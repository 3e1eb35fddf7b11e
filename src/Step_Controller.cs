/*
 * Builds one step of a travel route under "s_route". Step 0 shows the start city and the total
 * travel time; any other step shows the end city and, when the record names one, a family emblem.
 * Init keeps the full and halved travel times so half_price can later redraw the label with
 * either.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSave;

public class Step_Controller : MonoBehaviour {

	public Moviment_Step stepData { get; private set; }
	public Image	i_step;
	public Image	i_city;
	public Image	i_familyemblem;
	public Text 	t_name;

	public int travel_total = 0;
	public int travel_total_option = 0;
	public string stepName;

	public void Init(Moviment_Step data, int step){
		// Go to the new position
		string panel_name = "step_" + data.id;		
		this.gameObject.name = panel_name;
		GameObject parent = GameObject.Find("s_route");
		gameObject.transform.SetParent(parent.transform);
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, 100);
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		
		// The emblem starts hidden and is shown only for a non-start step whose record names one.
		i_familyemblem.gameObject.SetActive (false);

		travel_total = data.travel_total;
		// Integer division: a total of 3725 seconds keeps 1862 as the halved time.
		travel_total_option = data.travel_total/2;

		if (step == 0) {
			
			// get start step and set data
			t_name.text = data.description_start +"\n" + string.Format("{0:00}:{1:00}:{2:00}", data.travel_total / 3600,(data.travel_total / 60) % 60, data.travel_total % 60);

			stepName = data.description_start;
			string obj_s = "obj_" + data.object_id_start;
			CityMap_Controller city = GameObject.Find(obj_s).GetComponent<CityMap_Controller>();
			i_city.sprite = Resources.Load<Sprite>("object/"+city.original_data.image.Replace (".png", string.Empty));

		} else {

			// get end step and set data
			stepName = data.description_end;
			t_name.text = data.description_end  + "\n" + string.Format("{0:00}:{1:00}:{2:00}", data.travel_total / 3600, (data.travel_total / 60) % 60, data.travel_total % 60);
			string obj_e = "obj_" + data.object_id_end;
			CityMap_Controller city = GameObject.Find(obj_e).GetComponent<CityMap_Controller>();
			i_city.sprite = Resources.Load<Sprite>("object/"+city.original_data.image.Replace (".png", string.Empty));

			// get end step and set data
			if (data.family_emblem != string.Empty) {
				i_familyemblem.sprite = Resources.Load<Sprite>("emblem_custom/"+data.family_emblem);
				i_familyemblem.gameObject.SetActive (true);

				// The step is tinted green only when the emblem's family is the player's own.
				if(data.family_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id){
					i_step.color = Color.green;
				}
			} 
		}
	}

	public void half_price(Moviment_Step data, int flag){
		// Flag 1 shows the halved travel time kept by Init, any other flag the full one.
		int travel = (flag == 1) ? travel_total_option : travel_total;
		t_name.text = data.description_end + "\n" + string.Format("{0:00}:{1:00}:{2:00}", travel / 3600, (travel / 60) % 60, travel % 60);
	}
}
