using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Map marker of an event, placed at a map cell with the icon of its type and its number.
/// </summary>
public class Event_Control : MonoBehaviour
{
    public Image i_event;
    public Text t_event;

    public void init(Vector2 pos, int type, int number)
    {
        gameObject.name = "event_" + number;
        gameObject.transform.SetParent(GameController.Instance.map.transform);
        Vector3 map_position = MapUtils.Instance.GetMapPosition(new Vector3(pos.x, pos.y, 0f), 0);
        gameObject.transform.localPosition = new Vector3(map_position.x, map_position.y, 0f);
        i_event.sprite = Resources.Load<Sprite>("image/event_" + type);
        t_event.text = number.ToString();
    }
}
