/*
 * Fills one row of the investment list from an Investiment record. It shows the discounted cost,
 * the reputation gains and the player's and family's emblems. The confirm button is enabled only
 * when the player can pay and the cost is above the given investment amount. Confirm_plan hands
 * the stored record to InfoPanelController.
 */
using UnityEngine;
using UnityEngine.UI;
using System;


public class Investment_Controller : MonoBehaviour
{

    public Investiment playerInvestment
    {
        get;
        private set;
    }

    public Text t_description;
    public Text t_money;
    public Image i_reputation_family;
    public Image i_reputation_player;
    public Button b_confirm;
    public Text t_reputation_family;
    public Text t_reputation_player;
    public Investiment _data;

    public void Init(Investiment data, int industryvalue, int investment, decimal discount, int molti)
    {
        _data = data;
        // discount arrives as a percentage. For example, money 24000 with discount 25 gives a cost
        // of 18000 and a shown amount of 18000 / 240 = 75.
        discount = discount / 100;
        gameObject.name = "investment_" + data.txt;

        var container = GameObject.Find("p_list_investment");
        gameObject.transform.SetParent(container.transform);
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 100);
        gameObject.transform.localScale = new Vector3(1, 1, 1);

        i_reputation_player.sprite = Resources.Load<Sprite>("emblem/" + load_interface.PlayerInGameData.PlayeringameInformations.emblem_name.Replace(".png", string.Empty));
        i_reputation_family.sprite = Resources.Load<Sprite>("emblem_custom/" + load_interface.PlayerInGameData.PlayeringameInformations.family_emblem);

        decimal cost = Convert.ToDecimal(data.money);
        cost = cost - (cost * discount);
        t_description.text =  Singleton<DIC>.Instance.LMan.getString("inv"+data.txt);

        t_money.text = (cost / 240).ToString("n0").Replace(",", ".");
        // Reputation gains scale by both factors; a value of 5 with molti 2 and industryvalue 3
        // shows 30.
        t_reputation_family.text = (Convert.ToInt32(data.reputation_family) * molti *industryvalue).ToString();
        t_reputation_player.text = (Convert.ToInt32(data.reputation_player)* molti * industryvalue).ToString();

        // This check uses the undiscounted data.money, not the shown cost.
        if (Convert.ToInt32(data.money) <= investment || load_interface.PlayerInGameData.PlayeringameInformations.money < Convert.ToInt32(data.money))
        {
            b_confirm.interactable = false;
        }
        else
        {
            b_confirm.interactable = true;
        }
    }

    public void Confirm_plan()
    {
        InfoPanelController.Instance().Confirm_plan(_data);
    }


}
