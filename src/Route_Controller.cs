/*
 * Sets up one button in the "p_openroad" list for a Commercial_Route. It names the button by
 * object id and loads its image. It shows the property and reputation emblems only when the record
 * names one, and colours the reputation label from a hex code string.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSave;

public class Route_Controller : MonoBehaviour {

    public Commercial_Route ButtonData { get; private set; }
    public Button b_city;

	public Text t_nome;
	public Text t_reputation;
	public Image i_property_player;
	public Image i_reputation_player;
	public GameObject grid;

	public void Init(Commercial_Route data, string reputation_text, string color, int count){
	
		// Go to the new position
		string panel_name = "obj_" + data.object_id;		
		this.gameObject.name = panel_name;
		GameObject parent = GameObject.Find("p_openroad");
		gameObject.transform.SetParent(parent.transform);
		gameObject.transform.position = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
		string image_path = "object/" + data.object_image;
		image_path = image_path.Replace (".png", string.Empty);
		Image b_img = b_city.GetComponent<Image> ();
		b_img.sprite = Resources.Load<Sprite> (image_path);

		// An empty name hides the emblem image instead of loading a sprite.
		if (data.player_property != string.Empty) {
			i_property_player.sprite = Resources.Load<Sprite> ("emblem/" + data.player_property);
		} else {
			i_property_player.gameObject.SetActive(false);
		}

		if(data.player_reputation != string.Empty) {
			i_reputation_player.sprite = Resources.Load<Sprite> ("emblem_custom/" + data.player_reputation);
		} else {
			i_reputation_player.gameObject.SetActive(false);
		}
		t_nome.text = data.object_name;
		t_reputation.text = reputation_text;
		// Only these four exact strings change the colour; any other value leaves the label's
		// current colour.
		if(color == "#FFFFFF"){
			t_reputation.color = Color.gray;
		}
		if(color == "#009900"){
			t_reputation.color = Color.black;
		}
		if(color == "#FFFF00"){
			t_reputation.color = Color.yellow;
		}
		if(color == "#CC0000"){
			t_reputation.color = Color.red;
		}
		
		// Each call to Init adds one more listener to the button.
		b_city.onClick.AddListener(() =>
		{
			ButtonClicked();
		});
	}

	private void ButtonClicked(){
	}
}
