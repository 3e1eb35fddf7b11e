/*
 * Shows one owned commercial property in the details list and lets its button scroll the map to
 * that property's city. Init stores the record, parents and resets the object, fills the image and
 * texts, and picks the sign from state. show_city later reads the stored record to find the city
 * marker, so it only works after Init.
 */
using UnityEngine;
using UnityEngine.UI;

public class Acquired_Proprerty_Controller : MonoBehaviour {
	public Text t_city;
	public Text t_description;
	public Image i_proprerty;
	public Button b_proprerty;
	public Image i_sign;
	public Text t_sign;
	public GameObject s_map;
	public GameObject map;
	public Commercial _originaldata;

	public Commercial _data { get; private set; }

	public void Init(Commercial _data)
	{
		this._originaldata = _data;
		this.name = "commercial_" + _data.city_id.ToString() + "_" + _data.object_id.ToString(); 
		GameObject canvas = GameObject.Find("p_contents_details");
		this.gameObject.transform.SetParent(canvas.transform);
		this.gameObject.transform.position=new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y,100);
		this.gameObject.transform.localScale=new Vector3(1.0f,1.0f,1.0f);
		i_proprerty.sprite = Resources.Load<Sprite>(_data.image);
		t_description.text = _data.description;
		t_city.text = _data.city;

		// State 0 hides the sign, while states 1 and 2 load different sign sprites and show value
		// with a percent sign; any other state leaves the sign as the prefab has it.
		if (_data.state == 0)  this.i_sign.gameObject.SetActive(false);


		if (_data.state == 1)
		{
			i_sign.sprite = Resources.Load<Sprite>("image/sotto");
			this.t_sign.text = _data.value+"%";
		}
		if (_data.state == 2)
		{
			i_sign.sprite = Resources.Load<Sprite>("image/sopra");
			this.t_sign.text = _data.value+"%";
		}
		
		Button btn = b_proprerty.GetComponent<Button>();
		// Each Init call adds one more listener to the button.
		btn.onClick.AddListener(() => { show_city(); });
	}


	/// <summary>
	/// Looks up the map objects by name on every click; the city marker must be named "obj_" plus
	/// the city id, or city_marker is null and the lookup fails.
	/// </summary>
	private void show_city()
	{
		ScrollRect scrol = GameObject.Find("s_map").GetComponent<ScrollRect>();
		
		RectTransform content=GameObject.Find("map").GetComponent<RectTransform>();
		GameObject city_marker =GameObject.Find("obj_"+this._originaldata.city_id);
		RectTransform city_rect = city_marker.GetComponent<RectTransform>();
		// The offset is the content's position minus the marker's, both in the scroll view's local
		// space: content at (0,0) and a marker at (300,-200) gives (-300,200).
		content.anchoredPosition = (Vector2)scrol.transform.InverseTransformPoint(content.transform.position) - (Vector2)scrol.transform.InverseTransformPoint(city_rect.transform.position);
	}
}
