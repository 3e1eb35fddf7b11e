/*
 * Controls the tutorial panel. open calls load_interface.Instance.CleanPanel and shows the panel,
 * and close hides it. show swaps the visible topic section in the scroll view and fills that
 * section's title and text from localized strings. old_content holds the section shown last, so
 * the next call can hide it.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSave;

public class Tutorial : Singleton<Tutorial> {
	public GameObject p_tutorial;
	public Button b_close;
	public Button btn_maps;
	public Button btn_family;
	public Button btn_economy;
	public Button btn_property;
	public Button btn_battle;
	public Button btn_defence;
	public Button btn_rank;
	public ScrollRect scrollview;
	public RectTransform old_content = null;
	
	public Text title_maps;
	public Text title_family;
	public Text title_economy;
	public Text title_propriety;
	public Text title_war;
	public Text title_defence;
	public Text title_classified;
	
	public Text t_maps;
	public Text t_family;
	public Text t_economy;
	public Text t_propriety;
	public Text t_war;
	public Text t_defence;
	public Text t_classified;
	
	public void open(){
		load_interface.Instance.CleanPanel ();
		p_tutorial.gameObject.SetActive (true);
	}

	public void show(RectTransform content){
		content.gameObject.SetActive(true);
		// Showing the same section again keeps it visible, since a section is only hidden when a
		// different one replaces it.
		if (old_content != null && old_content != content) {
			old_content.gameObject.SetActive(false);
		}
		// Recorded after the hide step so the next call compares against this section.
		old_content = content;
		scrollview.content = content;

		// The section is matched by its exact GameObject name; a section with any other name is
		// shown but gets no text.
		if (content.name == "content_mappa") {
			title_maps.text = DIC.Instance.LMan.getString ("tutorial_title_maps");
			t_maps.text = DIC.Instance.LMan.getString ("tutorial_t_maps");
		}

		if (content.name == "content_famiglia") {
			title_family.text = DIC.Instance.LMan.getString ("tutorial_title_family");
			t_family.text = DIC.Instance.LMan.getString ("tutorial_t_family");
		}

		if (content.name == "content_economia") {
			title_economy.text = DIC.Instance.LMan.getString ("tutorial_title_economy");
			t_economy.text = DIC.Instance.LMan.getString ("tutorial_t_economy");
		}

		// This name includes an accented character, so the scene object's name must match it
		// exactly.
		if (content.name == "content_proprietà") {
			title_propriety.text = DIC.Instance.LMan.getString ("tutorial_title_propriety");
			t_propriety.text = DIC.Instance.LMan.getString ("tutorial_t_propriety");
		}

		if (content.name == "content_battaglie") {
			title_war.text = DIC.Instance.LMan.getString ("tutorial_title_war");
			t_war.text = DIC.Instance.LMan.getString ("tutorial_t_war");
		}

		if (content.name == "content_defence") {
			title_defence.text = DIC.Instance.LMan.getString ("tutorial_title_defence");
			t_defence.text = DIC.Instance.LMan.getString ("tutorial_t_defence");
		}

		if (content.name == "content_rank") {
			title_classified.text = DIC.Instance.LMan.getString ("tutorial_title_classified");
			t_classified.text = DIC.Instance.LMan.getString ("tutorial_t_classified");
		}
	}
	
	public void close(){
		p_tutorial.gameObject.SetActive (false);
	}
}
