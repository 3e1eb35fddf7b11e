/*
 * Shows one item row in a store and tracks how many units the player picks. Init reuses the prices
 * and stock saved in load_interface.ListItem.ItemCreated for the same city, store and object. If
 * none are saved, it rolls new ones and adds them there, so a later Init for the same item finds
 * them. The plus, minus and typed-quantity handlers keep qta between 0 and qta_now and report each
 * change to cityController.Update_Money as units times the unit price.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSave;

public class Store_Item_Controller : MonoBehaviour {

	public Item item { get; private set; }
	public GameObject panel;
	
	public Image     i_item;
	public Text      t_item;
	public Text      t_description;
	public Text      t_stock;
	public Text      t_stock_description;
	public Text      t_price_description;
	public Text      t_gold;
	public Text      t_silver;
	public Text      t_bronze;
	public InputField i_qta;
	public Button    b_min;
	public Button    b_add;
	
	//option
	public Item originalItem;

	public int qta = 0;
	public int qta_now = 0;
	public int buy_value = 0;
	public int sell_value = 0;
	public int o_store_id;

	public void Init(Item data, int city_id, int store_id, Item_Stock ItemStock, int fortresslevel){
		o_store_id = store_id;
		originalItem = data;
		
		this.gameObject.name = "object_item_" + data.object_id;
		GameObject parent = GameObject.Find("p_background_details");
		gameObject.transform.SetParent(parent.transform);
		gameObject.transform.position = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);

		//create new Item or set data
		PlayerMoney p_money = new PlayerMoney ();
		int found = 0;
		if(load_interface.ListItem.ItemCreated != null) {
			// If several entries match, the last one's values stay, since the loop does not stop
			// at a match.
			foreach (Item_Created _item in load_interface.ListItem.ItemCreated) {
				if(_item.city_id == city_id){
					if(_item.store_id == store_id){
						if(_item.object_id == data.object_id){
							// modifico i dati presenti
							buy_value = _item.price_buy;
							sell_value = _item.price_sell;
							qta_now = _item.inventory;
							found = 1;
						}
					}
				}
			}
		}

		if (found == 0) {
			// trovolo i valori e nuovi
			Item_Created _item = new Item_Created();
			_item.city_id = city_id;
			_item.store_id = store_id;
			_item.object_id = data.object_id;

			// fake random for values and qta
			buy_value = Random.Range(data.min_buy_price, data.max_sell_price);
			sell_value = Random.Range(data.min_sell_price, data.max_sell_price);

			int fortUpgrade_byFortLevel = 0;
			
			// Only level UP4 changes prices: at 80 percent, a buy price of 100 becomes 100 - 80 =
			// 20 and a sell price of 100 becomes 180.
			if(fortresslevel == (int)FortUpgradeEnum.UP4){
				fortUpgrade_byFortLevel = 80;
			}
			
			buy_value = buy_value - ((buy_value * fortUpgrade_byFortLevel) / 100);
			sell_value = sell_value + ((sell_value * fortUpgrade_byFortLevel) / 100);

			// Random.Range with ints excludes the upper bound, so stock runs from 0 to qta_max -
			// 1, and a roll of 1 to 50 out of 1 to 99 then sets it to 0.
			qta_now = Random.Range(0, data.qta_max);
			int perc = 0; 
			perc = UnityEngine.Random.Range(1, 100);
			if (perc <= 50) {
				qta_now = 0;
			}
			_item.inventory = qta_now;
			_item.price_buy = buy_value;
			_item.price_sell = sell_value;
			load_interface.ListItem.ItemCreated.Add(_item);
		}
		
		// if buy discribe inventory and buy item
		if(data.can_buy == 1){
			t_price_description.text = DIC.Instance.LMan.getString("show_city_item_price");
			t_stock_description.text = DIC.Instance.LMan.getString("show_city_item_stock");
			p_money = MoneyConverter.conversion(buy_value);
			t_gold.text = p_money.gold.ToString();
			t_silver.text = p_money.silver.ToString();
			t_bronze.text = p_money.bronze.ToString();
		}

		// if sell discribe inventory and sell item
		if(store_id == 1054){
			t_price_description.text = DIC.Instance.LMan.getString("show_city_item_price_sell");
			t_stock_description.text = DIC.Instance.LMan.getString("show_city_item_stock_sell");
			if(ItemStock != null){
				qta_now = ItemStock.qta;
			} else {
				qta_now = 0;
			}
			p_money = MoneyConverter.conversion(sell_value);
			t_gold.text = p_money.gold.ToString();
			t_silver.text = p_money.silver.ToString();
			t_bronze.text = p_money.bronze.ToString();
		}

		i_item.sprite = Resources.Load<Sprite>(data.image);
		t_item.text = DIC.Instance.LMan.getString("obj_" + data.object_id.ToString());
		
		t_stock.text = qta_now.ToString("n0").Replace(",", ".");
		i_qta.text = "0";
		qta = 0;
	}

	public void addQta(){
		if (qta < qta_now) {
			qta++;
			cityController.Instance ().Update_Money ((o_store_id == 1054 ? sell_value : buy_value));
		}	
		i_qta.text = qta.ToString();
	}
	
	public void decQta(){
		if(qta > 0){
			qta--;
			cityController.Instance ().Update_Money (((o_store_id == 1054 ? sell_value : buy_value)) * -1);
		}
		i_qta.text = qta.ToString();
	}

	/// <summary>
	/// A non-numeric entry leaves qta unchanged. Otherwise the value is clamped to 0..qta_now and
	/// only the difference is billed: with qta 2, stock 4, price 30 and input 5, the text becomes
	/// "4" and Update_Money gets 60; a later input of 1 gives -90.
	/// </summary>
	public void check_qta(){
		InputField input = i_qta.GetComponent<InputField>();
		if (input.text.Length > 0) {
			int tmp_qta = 0;
			bool isNumeric = int.TryParse (input.text, out tmp_qta);
			if(tmp_qta < 0){
				tmp_qta = 0;
				input.text = "0";
			}
			if (isNumeric) {
				if (tmp_qta > qta_now) {
					tmp_qta = qta_now;
					input.text = qta_now.ToString ();
				}	
				if (qta < tmp_qta) {
					cityController.Instance ().Update_Money ((o_store_id != 1054 ? buy_value : sell_value) * (tmp_qta - qta));
					qta = tmp_qta;
				} else {
					cityController.Instance ().Update_Money (((o_store_id != 1054 ? buy_value : sell_value)) * -1 * (qta - tmp_qta));
					qta = tmp_qta;
				}
			}
		}
	}
}
