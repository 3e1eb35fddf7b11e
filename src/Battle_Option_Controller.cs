using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One attack option of the battle panel (1 change horses, 2 capture, 3-10 items). An item option
/// can be chosen only when the player owns that item.
/// </summary>
public class Battle_Option_Controller : MonoBehaviour
{
    // Item needed by options 1..10; 0 needs none. Option 8 is object 939, as the battle request sends.
    private static readonly int[] items = { 0, 0, 959, 958, 957, 894, 950, 939, 917, 928 };

    public Text t_option;
    public Image i_check;
    public Button b_option;
    public int option;

    void Awake()
    {
        b_option.onClick.AddListener(Select);
    }

    public void Select()
    {
        Battle.Instance().check_option(option);
    }

    public void mode(int option, int state)
    {
        this.option = option;
        i_check.gameObject.SetActive(state == 1);
    }

    public void Check(List_Item_Stock inventory, string label, int option, int city_point)
    {
        this.option = option;
        t_option.text = label;
        int object_id = items[option - 1];
        bool owned = object_id == 0 || inventory.List_Item.Find(x => x.object_id == object_id && x.qta > 0) != null;
        b_option.interactable = owned;
        t_option.color = owned ? Color.white : Color.gray;
    }
}
