/*
 * Fills one chat message row, places it under a panel and schedules its removal. show sets the
 * lifetime from the channel, hides the optional images, then fills content by channel. General
 * messages show their text and, when asset2 names a map city that is found, that city's image.
 * Messages on the player's own family channel show the sender's name in bold plus player and
 * family emblems.
 */
using UnityEngine;


using UnityEngine.UI;
using Newtonsoft.Json.Linq;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public class msg_controller : MonoBehaviour{
    public Image i_asset1;
    public Image i_asset2;
    public Text t_data;
    public Text t_message;
    public Image i_player;
    public Image i_family;

    public void show(
        ChatSocketIO.msgchat data,
        GameObject background_panel
        ) {

        // Only the exact lowercase general channel gets 25 seconds; every other channel, GENERAL
        // included, gets 360.
        if (data.chan == "general") {
            Destroy(gameObject, 25);
        }

        if (data.chan != "general") {
            Destroy(gameObject, 360);
        }

        // disable all the temporery eelements, enable if is necessary
        i_asset2.gameObject.SetActive(false);
        i_player.gameObject.SetActive(false);
        i_family.gameObject.SetActive(false);

        gameObject.name = "msg" + data.row_id;

        gameObject.transform.SetParent(background_panel.transform);
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 100);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
      
        t_data.text = data.data;

        if (data.chan == "general" || data.chan == "GENERAL") {
            // The city image is shown only when asset2 is non-empty and the map object obj_ plus
            // asset2 exists.
            if (data.asset2 != string.Empty) {
                GameObject city_2 = GameObject.Find("ui_map/s_map/map/obj_" + data.asset2);
                if (city_2 != null) {
                    CityMap_Controller script_city_2 = city_2.GetComponent<CityMap_Controller>();
                    i_asset2.sprite = Resources.Load<Sprite>("object/" + script_city_2.original_data.image);
                    i_asset2.gameObject.SetActive(true);
                }
            }
            t_message.text = data.msg;
        }

        if (data.chan != "general" && data.chan != "GENERAL") {
            // Channels other than general and the player's own family channel leave the message
            // text as the row already had it.
            if (data.chan == "chan-family-" + load_interface.PlayerInGameData.PlayeringameInformations.family_id) {
                t_message.text = "<b>" + data.player_name + "</b>: " + data.msg;
                i_player.gameObject.SetActive(true);
                i_player.sprite = Resources.Load<Sprite>("emblem/" + data.iplayer);
                i_family.gameObject.SetActive(true);
                i_family.sprite = Resources.Load<Sprite>("emblem_custom/" + data.ifamily);
            }
        }
    }
}
