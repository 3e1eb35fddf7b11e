/*
 * A map marker for an attack. Init names it, parents it to the game map at a converted map
 * position and, for two object ids, shows one faction image on all six emblems; Stop destroys it.
 */
using UnityEngine;
using UnityEngine.UI;

public class Force_Attack_Controller : MonoBehaviour
{

    public GameObject end_attack_script;
    public GameObject attack;
    public int _object_id;
    public Image emblem_1;
    public Image emblem_2;
    public Image emblem_3;
    public Image emblem_4;
    public Image emblem_5;
    public Image emblem_6;

    public void Init(Vector2 pos, int object_id)
    {
        attack = gameObject;
        _object_id = object_id;
        // Integer Range excludes the top, so names run from "eve_1000" to "eve_9998" and may
        // repeat.
        int rnd = Random.Range(1000, 9999);
        gameObject.name = "eve_" + rnd;
        gameObject.transform.SetParent(GameController.Instance.map.transform);
        // The point is converted to map space, then only x and y are kept, with z set to 0.
        Vector3 map_position = MapUtils.Instance.GetMapPosition(new Vector3(pos.x,pos.y,0f),0);
        gameObject.transform.localPosition = new Vector3(map_position.x, map_position.y, 0f);

        //emblem
        if(object_id==884)
        {
            // Object id 884 loads the f_papato image; ids other than 884 and 885 leave the emblems
            // unchanged.
            emblem_1.sprite = Resources.Load<Sprite>("image/f_papato");
            emblem_2.sprite = emblem_1.sprite;
            emblem_3.sprite = emblem_1.sprite;
            emblem_4.sprite = emblem_1.sprite;
            // The chain sets emblem_6, then emblem_5, to the same sprite.
            emblem_5.sprite = emblem_6.sprite = emblem_1.sprite = emblem_1.sprite;
        }

        if (object_id == 885)
        {
            emblem_1.sprite = Resources.Load<Sprite>("image/f_impero");
            emblem_2.sprite = emblem_1.sprite;
            emblem_3.sprite = emblem_1.sprite;
            emblem_4.sprite = emblem_1.sprite;
            emblem_5.sprite = emblem_6.sprite = emblem_1.sprite = emblem_1.sprite;
        }

    }

    public void Stop()
    {
        // attack is set to this marker's own GameObject in Init, so this removes the marker.
        Destroy(this.attack);
    }

}
