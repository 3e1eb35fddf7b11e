/*
 * Moves a marker across the map along a battle's route in real time. Init_Battle creates the
 * marker image with timer and name labels. It collects one position per reachable route city along
 * with that step's travel time, and starts the clock at the seconds elapsed since the battle
 * began. Update then adds frame time, finds the current leg and has movePawn place the marker
 * between the leg's ends and show the time left and the destination name. Once the clock is past
 * the last leg, the component removes itself.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class meaple_controller : MonoBehaviour
{
    private float currentTime = 0f;
    public bool doned = false;

    public Vector2 destination;
    public Transform pawn;
    public Vector3[] positions;
    public float[] times;
    public string[] names;
    public Material normalMaterial;
    public Image i_meaple;
    public GameObject moviment;
    public Battle_Short originaldata_battle;
    void Update()
    {
        currentTime += Time.deltaTime;
        int idx=-1;
        float segmentStart = 0f;
        // Finds the current segment. Example: times {60, 120} and currentTime 90 give idx 1 with
        // segmentStart 60, so the pawn is 30 s into a 120 s segment.
        for (int i = 0; i < times.Length; ++i)
        {
            // The bounds are strict, so a time exactly on a leg boundary, including 0, matches no
            // leg and also ends the movement.
            if (currentTime > segmentStart && currentTime < segmentStart + times[i])
           {
                idx = i;
                break; 
           }

            segmentStart += times[i];
        }
          
        if (idx == -1)
        {
            // Destroy(this) removes only this component; the marker and its labels stay where they
            // were last placed.
            Destroy(this); 
        }
        else
        {
            // positions holds one more entry than times (the start plus one end per leg), so
            // positions[idx + 1] is the end of the current leg.
            movePawn(idx, positions[idx], positions[idx + 1], currentTime - segmentStart, times[idx]);
        }
    }

    void movePawn(int index, Vector3 start, Vector3 end, float cTime, float totTime)
    {
        float ratio = cTime / totTime;
        pawn.localPosition = Vector3.Lerp(start, end, ratio);

        // The labels are found by the names "timer" and "name" given to them in Init_Battle, and
        // sit 20 units below and above the marker.
        pawn.Find("timer").position = new Vector3(pawn.position.x, pawn.position.y - 20, 10);
        pawn.Find("name").position = new Vector3(pawn.position.x, pawn.position.y + 20, 10);
        var timer = pawn.Find("timer").GetComponent<Text>();
        var name = pawn.Find("name").GetComponent<Text>();
        // Both times are rounded to whole seconds first. For example, a 120 s leg at 30 s leaves
        // 90, shown as "00:01:30". At 0, both labels are cleared.
        var secondsLeft = System.Convert.ToInt32(totTime) - System.Convert.ToInt32(cTime);
        if (secondsLeft != 0)
        {

            timer.text = string.Format("{0:00}:{1:00}:{2:00}", secondsLeft / 3600, (secondsLeft / 60) % 60, secondsLeft % 60);
            name.text = names[index];
        }
        else
        {
            timer.text = string.Empty;
            name.text = string.Empty;
        }

    }
    public void Init_Battle(Battle_Short data_battle)
    {
        DateTime CurrentDate = DateTime.Now;
        // Subtracts date_start from the local DateTime.Now; a battle that began 90 s ago starts
        // the clock at 90.
        double difference = (CurrentDate - data_battle.date_start).TotalSeconds;
        currentTime = System.Convert.ToInt32(difference);
        originaldata_battle = data_battle;
        this.gameObject.name = "meaple_" + data_battle.battle_uid;
        // The marker starts at the player's own city object, found by name, which has to exist for
        // GetComponent to be reached.
        var city_start = GameObject.Find("obj_" + load_interface.PlayerInGameData.PlayeringameInformations.city_id);
        var cityObject_start =    city_start.GetComponent<CityMap_Controller>();
        var map        = GameObject.Find("map");
        gameObject.transform.SetParent(cityObject_start.transform);

        // The marker image is parented to map and placed at the start city's position, while the
        // controller itself hangs under the city object.
        var i_cambiocavalli = new GameObject();
        i_cambiocavalli.name = "mimage_"+ data_battle.battle_uid;
        i_cambiocavalli.transform.SetParent(map.transform);
        i_cambiocavalli.transform.position=new Vector3(cityObject_start.transform.position.x,cityObject_start.transform.position.y,0);
        i_cambiocavalli.AddComponent<UnityEngine.UI.Image>();
        UnityEngine.UI.Image img = i_cambiocavalli.GetComponent<Image>();
        img.raycastTarget = true;
        img.rectTransform.sizeDelta = new Vector2(40, 60);
        img.sprite = Resources.Load<Sprite>("image/cambio_cavalli");
        img.preserveAspect = false;

        GameObject labelOb = new GameObject();
        GameObject labelName = new GameObject();
        var tickerFont = UnityEngine.Resources.Load<Font>("Fonts/HPSIMPLIFIED");

        labelOb.AddComponent<UnityEngine.UI.Text>();
        var Timer = labelOb.GetComponent<Text>();
        Timer.name = "timer";
        RectTransform rectLabelTimer = (RectTransform)Timer.transform;
        rectLabelTimer.sizeDelta = new Vector2(50, 50);
        Timer.font = tickerFont;
        Timer.fontSize = 12;
        Timer.alignment = TextAnchor.UpperCenter;
        Timer.verticalOverflow = VerticalWrapMode.Overflow;
        Timer.transform.SetParent(i_cambiocavalli.transform);
        Timer.transform.position = new Vector3(0, -20, 0);
        labelName.AddComponent<UnityEngine.UI.Text>();
        var Name = labelName.GetComponent<Text>();
        Name.name = "name";

        RectTransform rectLabelN = (RectTransform)Name.transform;
        rectLabelN.sizeDelta = new Vector2(200, 50);
        Name.font = tickerFont;
        Name.fontSize = 12;
        Name.alignment = TextAnchor.UpperCenter;
        Name.verticalOverflow = VerticalWrapMode.Overflow;
        Name.transform.SetParent(i_cambiocavalli.transform);
        Name.transform.position = new Vector3(0, -20, 0);

        pawn = img.transform;
        List<float> timesT = new List<float>();
        List<Vector3> positionsTemp = new List<Vector3>();
        List<string> labels = new List<string>();
        positionsTemp.Add(new Vector3(cityObject_start.transform.localPosition.x, cityObject_start.transform.localPosition.y, 0));
        int io = 1;
        foreach (var step in data_battle.movimentList.Moviment_Step)
        {
            var city_end = GameObject.Find("obj_" + step.object_id_end);
            if (city_end != null)
            {
                var cityObject_end = city_end.GetComponent<CityMap_Controller>();
                // Steps whose city sits at world position (0, 0) are skipped, just like steps
                // whose city isn't found, so they add no leg.
                if (cityObject_end.transform.position.x == 0)
                {
                    if (cityObject_end.transform.position.y == 0)
                    {
                        continue;
                    }

                }

                // Each kept step adds its travel_total as the leg's time, the city's local
                // position as the leg's end and the city's label text as its name. This keeps the
                // three arrays aligned.
                timesT.Add(step.travel_total);
                positionsTemp.Add(new Vector3(cityObject_end.transform.localPosition.x, cityObject_end.transform.localPosition.y, 0));
                labels.Add(cityObject_end.t_nome.text);
                io++;
            }
        }

        names = labels.ToArray();
        times = timesT.ToArray();
        positions = positionsTemp.ToArray();



    }




    /// <summary>
    /// Parses six hex digits with no leading '#'; for example, "FF8000" gives an opaque (255, 128,
    /// 0).
    /// </summary>
    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }



}
