/*
 * Shows one battle in a list as its city name and a countdown to the battle's end, ticking down
 * every frame. Init works out the time left and places the entry under the p_list object.
 * show_city scrolls the map to bring the battle's city into view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Newtonsoft.Json.Linq;


public class Battle_Controller_General : MonoBehaviour {

	// Text
	public Text t_city;
	public Text t_time;
	public float timer;
	public float timerMax;
	public GameObject p_color;
	public Battle_Short _originaldata;

	/// <summary>
	/// Ticks only once Init has set a positive timerMax. Convert.ToInt32 rounds the float to
	/// nearest, so 2.6 shows 3. Once timer goes negative, show_time returns early and the text
	/// stays at its last value.
	/// </summary>
	private void Update() {
		if (timerMax > 0) {
			timer -= Time.deltaTime;
			show_time(Convert.ToInt32(timer));
		}
	}

	private void show_time(int seconds) {
		TimeSpan t = TimeSpan.FromSeconds( seconds );
		
		if (seconds < 0) {return;}

		// Hours count whole days too, so 90000 seconds shows 25:00:00.
		string countdown = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)t.TotalHours, t.Minutes, t.Seconds);

		t_time.text = "» "+countdown;
	}

	// Init
	public void Init(Battle_Short _data) {
		DateTime now = DateTime.UtcNow;
		_originaldata = _data;

		// date_start is compared with UtcNow as is, so it must be in UTC. The difference is
		// negative while the end is ahead, for example -300 with five minutes left.
		DateTime newDate = _data.date_start.AddSeconds(_data.duration);
		TimeSpan timeSpan = now.Subtract( newDate );

		int secondsRemain = Convert.ToInt32(timeSpan.TotalSeconds);
		// The sign is turned, so the time left counts down; a battle already past its end shows
		// zero and does not tick.
		if (secondsRemain < 0) {secondsRemain = secondsRemain * -1;} else {secondsRemain = 0;}

		timerMax = Convert.ToInt32(secondsRemain);
		timer = timerMax;

		show_time(Convert.ToInt32(secondsRemain));

		// GameObject.Find returns only an active object named p_list; if there is none, SetParent
		// below fails on null.
		GameObject poolbattle = GameObject.Find ("p_list");

		this.gameObject.transform.SetParent(poolbattle.transform);
		this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
		// SetParent keeps the world position, which can change the local scale, so the scale is
		// reset to 1. The depth is moved to z 100.
		this.gameObject.transform.localScale = new Vector3(1, 1, 1);
		this.gameObject.name = "gen_"+_data.battle_uid;

		t_city.text = _data.city_name;

		t_time.text = "» ";
		show_time(secondsRemain);
	}

	// HexToColor
	private Color HexToColor(string hex) {
		// Reads the first six hex digits as RRGGBB with full alpha, so "FF8000" gives (255, 128,
		// 0). Shorter strings throw.
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		return new Color32(r,g,b, 255);
	}

	public void show_city() {
		ScrollRect fondaleScrollRect = GameObject.Find("s_map").GetComponent<ScrollRect>();

		RectTransform scrollablePanelRect = GameObject.Find("map").GetComponent<RectTransform>();
		GameObject target = GameObject.Find("obj_"+_originaldata.city_id);
		RectTransform child = target.GetComponent<RectTransform>();

		// Converts both the map's and the city's positions into the scroll view's local space and
		// sets the map's offset to their difference, moving the city toward the view's origin. The
		// s_map, map and obj_ objects must exist and be active.
		scrollablePanelRect.anchoredPosition = (Vector2)fondaleScrollRect.transform.InverseTransformPoint(scrollablePanelRect.position)
			- (Vector2)fondaleScrollRect.transform.InverseTransformPoint(child.position);
	}
}
