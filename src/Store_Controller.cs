/*
 * Sets up one store button under "p_background_liststore" from a StoresConfiguration, loading its
 * image and its localized name by store id. The record is kept in originalstore so SelectStore can
 * ask cityController for that store's inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleSave;

public class Store_Controller : MonoBehaviour {
	public Text 	l_store_description;
	public Button   b_store;
	public Image    i_store;

    public StoresConfiguration data { get; private set; }
	public StoresConfiguration originalstore;
	
    public void Init(StoresConfiguration data){
		originalstore = data;

		this.gameObject.name = "store_" + data.store_id;
		GameObject parent = GameObject.Find("p_background_liststore");
		// The parent object must exist and be active, since GameObject.Find returns null
		// otherwise.
		gameObject.transform.SetParent(parent.transform);
		gameObject.transform.position = new Vector3 (this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
		gameObject.transform.localScale = new Vector3 (1f, 1f, 1f);
        i_store.sprite = Resources.Load<Sprite>(data.image);
		l_store_description.text = DIC.Instance.LMan.getString ("obj_" + data.store_id.ToString ());
	}

	public void SelectStore(){
		cityController.Instance ().Get_Stores_Inventory (originalstore);
	}
	
}
