/*
 * Animates a marker along a route of cities on the map UI. Init builds the marker's icon and two
 * text children, and draws one timed line per leg. It also fills the arrays Update reads:
 * positions holds the start city plus one entry per leg, and times and names hold one entry per
 * leg. Each frame Update advances the elapsed seconds, picks the leg whose time window holds them,
 * and hands it to movePawn. movePawn places the marker and shows the leg's remaining time and
 * target name.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using UnityEngine.UI;


public class Moviment_controller : MonoBehaviour {

    public bool doned;
    public Vector2 destination;
    public Transform pawn;
    public Vector3[] positions;
    public float[] times;
    public string[] names;
    public Material normalMaterial;
    /// <summary>
    /// Seconds since the movement started. Init seeds it from the row's start date and Update adds
    /// each frame's delta.
    /// </summary>
    float currentTime;
    public GameObject map;

    // Update is called once per frame
    void Update(){
        currentTime += Time.deltaTime;

        // Scans cumulative leg windows, and nextTime ends as the start of the chosen leg. Example:
        // with times {10, 20} and currentTime 15, leg 0 fails because 15 is not below 10, then leg
        // 1 (10 to 30) matches, giving index 1 and 5 seconds into a 20 second leg.
        int index = -1;
        float nextTime = 0;
        for (int i = 0; i < times.Length; i++) {
            if (currentTime > nextTime && currentTime < nextTime + times[i]) {
                index = i;
                break;
            }
            nextTime += times[i];
        }

        // For example, once currentTime passes the sum of all leg times no window matches and the
        // marker removes itself.
        if (index == -1) {
            Destroy(gameObject);
            // Time has finished!
        } else {
            // Init gives positions one more entry than times, so index + 1 is the end city of the
            // chosen leg.
            movePawn(index, positions[index], positions[index + 1], currentTime - nextTime, times[index]);
        }
    }

    void movePawn(int index, Vector3 start, Vector3 end, float cTime, float totTime) {
        // Fraction of the leg done: 5 of 20 seconds gives 0.25, a quarter of the way from start to
        // end.
        float lerpValue = cTime / totTime;

        pawn.localPosition = Vector3.Lerp(start, end, lerpValue);

        // The labels are kept 15 units below and above the marker in world space, found by the
        // child names Init gives them.
        pawn.Find("timer").position = new Vector3(pawn.position.x, pawn.position.y - 15, 10);
        pawn.Find("name").position = new Vector3(pawn.position.x, pawn.position.y + 15, 10);
        Text Timer = pawn.Find("timer").GetComponent<Text>();
        Text _Name = pawn.Find("name").GetComponent<Text>();
        // Remaining whole seconds of the leg. Convert.ToInt32 rounds each float to the nearest
        // integer, ties to even, before subtracting.
        int CountDownInSeconds = Convert.ToInt32(totTime) - Convert.ToInt32(cTime);
        if (CountDownInSeconds != 0){
            // Hours, minutes and seconds, each two digits; 3725 seconds shows as 01:02:05.
            Timer.text = string.Format("{0:00}:{1:00}:{2:00}", CountDownInSeconds / 3600, (CountDownInSeconds / 60) % 60, CountDownInSeconds % 60);
            _Name.text = names[index];
        }   
        else{
            // With zero seconds left both labels are blanked instead of showing 00:00:00.
            Timer.text = string.Empty;
            _Name.text = string.Empty;
        }
    }

    /// <summary>
    /// Sets up the marker from one movement row and builds the route arrays that Update and
    /// movePawn read.
    /// </summary>
    public void Init(SingleMoviment _row){
        GameObject City = GameObject.Find("obj_" + load_interface.PlayerLogged.city_id);
        map = GameObject.Find("ui_map/s_map/map");
        name = _row.uid;

        // set transform
        gameObject.transform.SetParent(map.transform);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        // Starts on the player's own city, taking that city's world x and y, with z 100.
        gameObject.transform.localPosition = new Vector3(City.transform.position.x, City.transform.position.y, 100);

        var now = DateTime.Now;
        var seconds = (now - _row.date_start).TotalSeconds;
        // Seconds already elapsed since the row's start date, rounded, so a marker created
        // mid-route resumes on the right leg.
        currentTime = Convert.ToInt32(seconds);

        // enable click on this image
        Image _im_icon = gameObject.AddComponent<Image>();
        _im_icon.raycastTarget = true;
        _im_icon.rectTransform.sizeDelta = new Vector2(20, 40);
        if (_row.type == "Mission") {
            _im_icon.sprite = Resources.Load<Sprite>("image/cambio_cavalli");
        }
        if (_row.type == "Battle") {
            // Random.Range with int bounds excludes the upper bound, so one of the seven cases 1
            // to 7 is picked.
            switch (UnityEngine.Random.Range(1,8)) {
                case 1:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/lancie_on");
                    break;
                case 2:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/archi_on");
                    break;
                case 3:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/bales_on");
                    break;
                case 4:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/cavle_on");
                    break;
                case 5:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/cavpe_on");
                    break;
                case 6:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/fanle_on");
                    break;
                case 7:
                    _im_icon.sprite = Resources.Load<Sprite>("armedforces/fanpe_on");
                    break;
            }
        }
        _im_icon.preserveAspect = true;
        GameObject _text_object_hour = new GameObject();
        GameObject _text_object_name = new GameObject();
        UnityEngine.Font VegurFont = Resources.Load<Font>("Fonts/Vegur-Regular");

        
        _text_object_hour.AddComponent<Text>();
        Text _t_hour = _text_object_hour.GetComponent<Text>();
        // Naming a component renames its GameObject, which is how movePawn finds this label as
        // timer.
        _t_hour.name = "timer";
        
        RectTransform _t_hour_trasform = (RectTransform)_t_hour.transform;
        
        _t_hour_trasform.sizeDelta = new Vector2(50, 50);
        _t_hour.font = VegurFont;
        _t_hour.fontSize = 12;
        _t_hour.color = Color.black;
        _t_hour.alignment = TextAnchor.MiddleCenter;
        _t_hour.verticalOverflow = VerticalWrapMode.Overflow;
        _t_hour.transform.SetParent(gameObject.transform);
        _t_hour.transform.position = new Vector3(0, 20, 0);

        _text_object_name.AddComponent<Text>();
        Text _t_name = _text_object_name.GetComponent<Text>();
        _t_name.name = "name";

        RectTransform _t_name_trasform = (RectTransform)_t_name.transform;
        _t_name_trasform.sizeDelta = new Vector2(200, 50);
        _t_name.font = VegurFont;
        _t_name.fontSize = 12;
        _t_name.color = Color.black;
        _t_name.alignment = TextAnchor.MiddleCenter;
        _t_name.verticalOverflow = VerticalWrapMode.Overflow;
        _t_name.transform.SetParent(gameObject.transform);
        _t_name.transform.position = new Vector3(0, -20, 0);

        // movePawn moves this transform and looks up the two labels as its children.
        pawn = gameObject.transform;

        List<float> times_easy = new List<float>();
        List<Vector3> positions_easy = new List<Vector3>();
        List<string> names_easy = new List<string>();

        // Start of the CHAIN..
        Vector3 previous_position = City.transform.localPosition;
        string previous_city_name = City.name;
        // The start city comes first, so positions ends with one more entry than times and names.
        positions_easy.Add(new Vector3(City.transform.localPosition.x, City.transform.localPosition.y, 0));
        int j = 1;
        int initial_time = 0;
        foreach (ListStepInMoviment _step in _row._moviment) {
            GameObject target_city = GameObject.Find("obj_" + _step.target_id);
            CityMap_Controller _city_script = target_city.GetComponent<CityMap_Controller>();
            int timer = _step.time;

           

            // Leg time is reduced by family rank using integer division: rank 1 divides by 20,
            // rank 2 by 10 and rank 3 by 5, and any other rank is unchanged. For example, 100
            // seconds at rank 2 becomes 10.
            switch (load_interface.PlayerInGameData.PlayeringameInformations.family_rank_id) {
                case 1:
                    timer = timer / 20;
                    break;
                case 2:
                    timer = timer / 10;
                    break;
                case 3:
                    timer = timer / 5;
                    break;
            }
            // Running end time of this leg, with one extra second per leg; legs of 10 and 20 give
            // 11, then 32.
            initial_time = initial_time + timer + 1;

            // SPAWN IMAGE
            Vector3 target_position = _city_script.transform.localPosition;
            string target_city_name = target_city.name;
            // Draws the leg from the previous city to this one, then the next leg starts from this
            // city. The time already travelled is taken off, so a resumed route keeps its end.
            SpawnImage(previous_position, target_position, previous_city_name + ">" + target_city_name, initial_time - Convert.ToInt32(currentTime));
            previous_position = _city_script.transform.localPosition;
            previous_city_name = target_city.name;

            times_easy.Add(timer);
            positions_easy.Add(new Vector3(target_city.transform.localPosition.x, target_city.transform.localPosition.y, 0));
            // While this leg is travelled, the name label shows the target city's displayed name.
            names_easy.Add(_city_script.t_nome.text);
            j++;
        }
        names = names_easy.ToArray();
        times = times_easy.ToArray();
        positions = positions_easy.ToArray();
    }

    // TOOLS

    Color HexToColor(string hex) {
        // Reads the first six characters as RRGGBB hex pairs and returns an opaque color; FF8000
        // gives (255, 128, 0, 255). Input shorter than six characters throws in Substring.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    /// <summary>
    /// Draws one leg as a thin rectangle from the point prefab, stretched and rotated between the
    /// two map points and destroyed after total_time seconds.
    /// </summary>
    void SpawnImage(Vector3 pointA, Vector3 pointB, string name, int total_time) {
        GameObject _map = GameObject.Find("ui_map/s_map/map");
        GameObject parent = Instantiate(Robot.Instance().point_prefab);

        
        Vector3 difference = pointB - pointA;

        int lineWidth = 3;

        parent.name = ":" + name;
        parent.transform.SetParent(_map.transform);
        // The first sibling renders first, so the line sits behind the other map elements.
        parent.transform.SetAsFirstSibling();
        Destroy(parent, total_time);

        RectTransform rectTransform = parent.GetComponent<RectTransform>();
        rectTransform.sizeDelta = new Vector2(difference.magnitude, lineWidth);
        // The pivot sits at the left middle, so the rectangle starts at pointA and extends toward
        // pointB once rotated.
        rectTransform.pivot = new Vector2(0, 0.5f);
        rectTransform.localPosition = pointA;

        // Find the angle between pointA and pointB, then set the rectangle's rotation to it.
        float angle = Mathf.Atan2(difference.y, difference.x) * Mathf.Rad2Deg;
        rectTransform.localRotation = Quaternion.Euler(0, 0, angle);

    }
}
