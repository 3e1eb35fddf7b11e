/*
 * Fills one ability panel from an Npc_Special_Ability record. It names the object after the
 * ability id and moves it under the p_contents_details object. It then writes the title, the
 * description and ten per-level values, and marks the current level by showing one of ten
 * indicator images. Init is the only entry point and does all of this in one pass.
 */
using UnityEngine;
using UnityEngine.UI;

public class Ability_Controller : MonoBehaviour {
	public Image i_ability;
	public Text t_title;
	public Text t_description;
	public Image i_1;
	public Image i_2;
	public Image i_3;
	public Image i_4;
	public Image i_5;
	public Image i_6;
	public Image i_7;
	public Image i_8;
	public Image i_9;
	public Image i_10;
	public Text t_t1;
	public Text t_t2;
	public Text t_t3;
	public Text t_t4;
	public Text t_t5;
	public Text t_t6;
	public Text t_t7;
	public Text t_t8;
	public Text t_t9;
	public Text t_t10;

	public Npc_Special_Ability NpcAbility { get; private set; }

	public void Init(Npc_Special_Ability data)
	{
		
		this.name = "ability_"+data.ability_id.ToString();
		
		this.gameObject.transform.SetParent(GameObject.Find("p_contents_details").transform);
		// All ten indicators are hidden first, so at most one is visible after the level checks
		// below; a level outside 1 to 10 leaves every indicator hidden.
		i_1.gameObject.SetActive(false);
		i_6.gameObject.SetActive(false);
		i_2.gameObject.SetActive(false);
		i_7.gameObject.SetActive(false);
		i_3.gameObject.SetActive(false);
		i_8.gameObject.SetActive(false);
		i_4.gameObject.SetActive(false);
		i_9.gameObject.SetActive(false);
		i_5.gameObject.SetActive(false);
		i_10.gameObject.SetActive(false);

		t_description.text = data.ability_description;
		t_title.text = data.ability_title;
		// Each value gets a percent sign only when its matching t field is the string "0": l1 = 15
		// with t1 = "0" shows "15%", and any other t1 shows "15".
		t_t1.text = data.l1.ToString();
		if (data.t1=="0")t_t1.text=t_t1.text+"%";
		t_t2.text = data.l2.ToString();
		if (data.t2=="0")t_t2.text=t_t2.text+"%";
		t_t3.text = data.l3.ToString();
		if (data.t3=="0")t_t3.text=t_t3.text+"%";
		t_t4.text = data.l4.ToString();
		if (data.t4=="0")t_t4.text=t_t4.text+"%";
		t_t5.text = data.l5.ToString();
		if (data.t5=="0")t_t5.text=t_t5.text+"%";
		t_t6.text = data.l6.ToString();
		if (data.t6=="0")t_t6.text=t_t6.text+"%";
		t_t7.text = data.l7.ToString();
		if (data.t7=="0")t_t7.text=t_t7.text+"%";
		t_t8.text = data.l8.ToString();
		if (data.t8=="0")t_t8.text=t_t8.text+"%";
		t_t9.text = data.l9.ToString();
		if (data.t9=="0")t_t9.text=t_t9.text+"%";
		t_t10.text = data.l10.ToString();
		if (data.t10=="0")t_t10.text=t_t10.text+"%";

		if (data.level == 1) i_1.gameObject.SetActive(true);
		if (data.level == 2) i_2.gameObject.SetActive(true);
		if (data.level == 3) i_3.gameObject.SetActive(true);
		if (data.level == 4) i_4.gameObject.SetActive(true);
		if (data.level == 5) i_5.gameObject.SetActive(true);
		if (data.level == 6) i_6.gameObject.SetActive(true);
		if (data.level == 7) i_7.gameObject.SetActive(true);
		if (data.level == 8) i_8.gameObject.SetActive(true);
		if (data.level == 9) i_9.gameObject.SetActive(true);
		if (data.level == 10) i_10.gameObject.SetActive(true);
	}
}
