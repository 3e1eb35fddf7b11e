/*
 * Splits a bronze amount into gold, silver and bronze at 12 bronze per silver and 20 silver per
 * gold; a negative amount is split by its magnitude and every part is then negated.
 */
using Newtonsoft.Json;
using UnityEngine;

public class MoneyConverter : MonoBehaviour {

	public static PlayerMoney conversion(int money)
	{
		PlayerMoney pm = new PlayerMoney();  
		
		int negative = 0 ;
		
		if(money < 0 )
		{
			money = money * -1 ;
			negative = 1 ;
		}
		
		int gold 	= 0;
		int silver 	= 0; 
		int bronze 	= 0;
		
		
		if(money < 12 ) 
		{ 
			bronze = money;
			
		}
		
		if(money >= 12 ) 
		{
			
			silver = money / 12 ;
			bronze = money - (silver * 12);
			
			
		}
		
		
		// For example, 1000 first gives 83 silver and 4 bronze, and then 4 gold with 3 silver
		// left.
		if(money >= 240 ) 
		{
			
			gold   = silver / 20 ;
			silver = (money / 12) - (gold  * 20);
			
		}
		
		
		if(negative == 1 )
		{
			gold   = (gold *  -1);
			silver = (silver *  -1);
			bronze = (bronze *  -1);
			
		}
		
		pm.gold  	 = gold;
		pm.silver 	 = silver;
		pm.bronze  = bronze;
		
		return pm;
		
		
	}
}
