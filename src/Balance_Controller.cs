/*
 * Builds one row of the balance list from an Npc_Balance record. Zero or positive amounts go under
 * the p_balance_entrate object and negative ones under p_balance_uscite. The row shows a localised
 * label, a day/month date and the amount split into gold, silver and bronze.
 */
using UnityEngine;
using UnityEngine.UI;

public class Balance_Controller : MonoBehaviour {

	public Text t_description;
	public Text t_data;
	public Image i_gold;
	public Image i_silver;
	public Image i_bronze;
	public Text t_gold;
	public Text t_silver;	
	public Text t_bronze;	

	
	public Npc_Balance NpcBalance { get; private set; }

	public void Init(Npc_Balance data)
	{

		this.name = "balance_"+data.code;

		GameObject canvas = GameObject.Find("p_balance_entrate");
		if (data.money>=0)
		{
			canvas = GameObject.Find("p_balance_entrate");
		}
		if (data.money<0)
		{
			canvas = GameObject.Find("p_balance_uscite");
		}

		this.gameObject.transform.SetParent(canvas.transform);
		this.gameObject.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
		this.gameObject.transform.position=new Vector3(this.gameObject.transform.position.x,this.gameObject.transform.position.y,100);
		// The date shown is one day after the stored one; the stored value stays as it is.
		System.DateTime data_shown=data.data.AddDays(1);
		t_description.text = DIC.Instance.LMan.getString("balance_"+data.code);
		// The TOTAL row gets an empty date, while every other code shows day and month.
		if (data.code!= "TOTAL")
			t_data.text = string.Format("{0:dd/MM}", data_shown);
		else 
			t_data.text = string.Empty;
				
		
		PlayerMoney playerMoney = new PlayerMoney();
		playerMoney = MoneyConverter.conversion (data.money);

		// Each part is shown as a positive number, since the sign already decides which panel the
		// row sits in.
		if (playerMoney.gold < 0) playerMoney.gold = playerMoney.gold * -1;
		if (playerMoney.silver < 0) playerMoney.silver = playerMoney.silver * -1;
		if (playerMoney.bronze < 0) playerMoney.bronze = playerMoney.bronze * -1;
		t_gold.text = playerMoney.gold.ToString("n0").Replace(",",".");
		t_silver.text = playerMoney.silver.ToString();
		t_bronze.text = playerMoney.bronze.ToString();

		// A part whose text is "0" is hidden together with its icon. Gold is formatted with "n0"
		// and silver and bronze plainly, and all three give "0" for zero.
		if (this.t_gold.text == "0")
		{
			this.t_gold.gameObject.SetActive(false);
			this.i_gold.gameObject.SetActive(false);
		}
		if (this.t_silver.text == "0")
		{
			this.t_silver.gameObject.SetActive(false);
			this.i_silver.gameObject.SetActive(false);
		}
		if (this.t_bronze.text == "0")
		{
			this.t_bronze.gameObject.SetActive(false);
			this.i_bronze.gameObject.SetActive(false);
		}
		
	}
}
