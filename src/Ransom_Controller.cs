/*
 * Fills one ransom row from a Ransom record and parents it under "p_list_ransom". It shows
 * localized labels, the player and family emblems, the amount, the reputations and the city
 * description. It keeps the record so Confirm_Free can pass it to Player.Instance.
 */
using SimpleSave;
using UnityEngine;
using UnityEngine.UI;
 
public class Ransom_Controller : MonoBehaviour {
	public Text t_noble;
	public Text t_money;
	public Image i_reputation_family;
	public Image i_reputation_player;
	public Button b_confirm;
	public Text t_reputation_family;
	public Text t_reputation_player;
	public Text t_city_ransom;

	public Ransom _data;
	public Text t_description_noble;
	public Text t_description_cost;
	public Text t_description_reputation;
	
    public Ransom playerInvestment { get; private set; }
	public void Init(Ransom data){
		_data = data;
		t_description_noble.text = DIC.Instance.LMan.getString("t_description_noble");
		t_description_reputation.text = DIC.Instance.LMan.getString("t_description_reputation_noble");
		t_description_cost.text = DIC.Instance.LMan.getString("t_description_cost_noble");
		gameObject.name = "Ransom_" + data.id;
		GameObject parent = GameObject.Find("p_list_ransom");
		// SetParent keeps the world transform, so depth and scale are set afterwards; the parent
		// must exist and be active, or Find returns null and this line throws.
		gameObject.transform.SetParent(parent.transform);
		gameObject.transform.position = new Vector3 (gameObject.transform.position.x, gameObject.transform.position.y, 100);
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);

		
		i_reputation_player.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace (".png", string.Empty));
		i_reputation_family.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);
		t_noble.text = data.noble.ToString ();
		// Integer division by 240, with group separators shown as dots: 480000 gives 2000, shown
		// as "2.000" where the culture groups with commas.
		t_money.text = (System.Convert.ToInt32(data.money) / 240).ToString("n0").Replace(",", ".");
		t_reputation_family.text = data.reputation_family.ToString ();
		t_reputation_player.text = data.reputation_personal.ToString ();

		string object_name = "obj_" + data.city_id;
		CityMap_Controller _city = GameObject.Find (object_name).GetComponent<CityMap_Controller> ();
		t_city_ransom.text = _city.original_data.description;
	}
	public void Confirm_Free(){
		Player.Instance.Confirm_free_ransom (_data);
	}
}
