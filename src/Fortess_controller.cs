/*
 * Fills the map info panel for a fortress. It hides the city group and shows the fortress image,
 * the owning family's emblem and its level. The enter and upgrade buttons are enabled only when
 * the fortress belongs to the player's family.
 */
using UnityEngine;
using UnityEngine.UI;

public class Fortess_controller : Singleton<Fortess_controller> {

    public InMapObject _data;
    public Image i_city;
    public Image i_emblemfamily;
    public Text t_description;
    public Text t_note;
    public GameObject grp_city;
    public GameObject grp_fortress;
    public Button b_enter_fortress;
    public Text t_enter_fortress;
    public Button b_upgrade_fortress;
    public Text t_upgrade_fortress;

    public void Fortress(InMapObject data)
    {
        this._data = data;
        this.grp_city.gameObject.SetActive(false);
        this.grp_fortress.gameObject.SetActive(true);
        // Every fortress uses the same city image; only the emblem and level differ.
        i_city.sprite = Resources.Load<Sprite>("object/citta_0");

        i_emblemfamily.sprite = Resources.Load<Sprite>("emblem_custom/" + data.family_emblem);
        i_emblemfamily.gameObject.SetActive(true);

        t_enter_fortress.text = DIC.Instance.LMan.getString("enter_fortress");
        t_upgrade_fortress.text = DIC.Instance.LMan.getString("upgrade_fortress");
        t_description.text = DIC.Instance.LMan.getString("level_info") + System.Environment.NewLine + "<b>" + data.family_fortress_level + "</b>";

        // Ownership compares the family id in the map data with the player's in-game family id.
        if (data.family_id == load_interface.PlayerInGameData.PlayeringameInformations.family_id)
        {
            t_note.text = DIC.Instance.LMan.getString("level_msg_ok");
            this.b_enter_fortress.interactable = true;
            this.b_upgrade_fortress.interactable = true;
            this.b_upgrade_fortress.gameObject.SetActive(true);
            // Old listeners are removed first, so reopening the panel for another fortress does
            // not stack handlers. The handler hides this panel and opens the fortress view for
            // this object.
            this.b_upgrade_fortress.onClick.RemoveAllListeners();
            this.b_upgrade_fortress.onClick.AddListener(delegate
            {
                this.gameObject.SetActive(false);
                 Player.Instance.Fortress_Show(data.object_id);
            });
        }
        else
        {
            t_note.text = DIC.Instance.LMan.getString("level_msg");
            // Buttons are disabled, but the upgrade button's visibility is not changed here.
            this.b_enter_fortress.interactable = false;
            this.b_upgrade_fortress.interactable = false;
        }

    }
}
