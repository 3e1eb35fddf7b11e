/*
 * Drives a city screen where the player picks one of the city's stores, selects item quantities,
 * and buys from or sells to that store. Open fills the city header and builds the store list. It
 * also starts fetching the player's inventory into listItem. Get_Stores_Inventory builds that
 * store's item rows and pairs each with the matching inventory entry. Update_Money keeps the
 * running cost and the state of the buy button. Store_Moviment_Item turns the selected rows into
 * stock moves, applies the money and stock change locally at once, sends the moves to the server,
 * and restores money and stock if the server does not confirm.
 */
using BestHTTP;
using Newtonsoft.Json;
using SimpleSave;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static BestHTTP.HTTPResponse;
using static downloadgamedata;

public class cityController : MonoBehaviour
{

    /// <summary>
    /// Finds the scene's cityController lazily and caches it in the static field; Unity's bool
    /// conversion treats a destroyed object as false, so a destroyed instance causes a fresh
    /// search.
    /// </summary>
    public static cityController Instance()
    {
        if (!citycontroller)
        {
            citycontroller = FindObjectOfType(typeof(cityController)) as cityController;
            if (!citycontroller)
                Debug.LogError("There needs to be one active movimentController script on a GameObject in your scene.");
        }
        return citycontroller;
    }

    /// <summary>
    /// Pending stock moves collected by Store_Moviment_Item; serialized whole by Send_Stock_Move
    /// and cleared right after the send starts.
    /// </summary>
    public List_Move_Stock list = new List_Move_Stock();

    public Text t_cityname;
    public Text t_stores_description;
    public Text t_detail_description;
    public Text t_money_description;
    public Text t_buy_description;

    public Image i_city;
    public Image i_familyemblem;
    public Image i_propertyplayer_emblem;

    public Text t_propertyplayer_name;
    public Text t_propertyplayer_familyname;

    public Text t_gold;
    public Text t_silver;
    public Text t_bronze;

    public Text t_cost_description;
    public Text t_gold_operation;
    public Text t_silver_operation;
    public Text t_bronze_operation;

    /// <summary>
    /// Sum of the quantities moved in the last Store_Moviment_Item, shown in the inventory counter
    /// once the server confirms.
    /// </summary>
    public int numeroOggetti = 0;
    public Button b_buy;
    public Image i_buy;

    public GameObject p_map_city;
    public GameObject p_background;
    public GameObject p_background_details;

    public GameObject UI_inventory_panel;

    /// <summary>
    /// City currently open; its object_id becomes the city_id of every stock move and of the shop
    /// stock entries that are adjusted.
    /// </summary>
    public InMapObject data_original;
    /// <summary>
    /// Store whose items are shown; its store_id picks the buy or sell path in Update_Money and
    /// Store_Moviment_Item.
    /// </summary>
    public StoresConfiguration data_original_store;

    public Player_Money playerMoney;

    /// <summary>
    /// Running cost of the current selection, changed by Update_Money deltas and zeroed by Open,
    /// Get_Stores_Inventory and after each move.
    /// </summary>
    public int OperationCost = 0;
    /// <summary>
    /// Value of the rows moved in one Store_Moviment_Item call; it is back at 0 on entry because
    /// the previous call clears it at its end.
    /// </summary>
    public int Balance = 0;

    public Response_MoveStok responseMoveStock;

    /// <summary>
    /// Last inventory received from the server; stays null until the first get_listItem succeeds,
    /// which the row lookup in Get_Stores_Inventory tolerates.
    /// </summary>
    public List_Item_Stock listItem;

    private readonly object Server;

    public GameObject store_prefab;
    public GameObject store_item_prefab;

    static cityController citycontroller;

    /// <summary>
    /// Copied from the opened city and passed to every item row in Get_Stores_Inventory.
    /// </summary>
    public int fortresslevel = 0;

    public void Open(InMapObject data, int type)
    {
        OperationCost = 0;

        fortresslevel = data.family_fortress_level;

        PlayerMoney PlayerCost = new PlayerMoney();

        // The integer cost is split into the three coin fields shown; OperationCost is 0 here, so
        // the cost display starts empty of value.
        PlayerCost = MoneyConverter.conversion(OperationCost);

        // The n0 format inserts group separators and the Replace turns commas into dots, so under
        // a comma-grouping culture 1234567 shows as 1.234.567.
        t_gold_operation.text = PlayerCost.gold.ToString("n0").Replace(",", ".");
        t_silver_operation.text = PlayerCost.silver.ToString();
        t_bronze_operation.text = PlayerCost.bronze.ToString();

        data_original = data;

        t_cityname.text = data.description;

        // Resources.Load takes a path without the file extension, so the .png suffix is stripped
        // from the image name.
        i_city.sprite = Resources.Load<Sprite>("object/" + data.image.Replace(".png", string.Empty));

        t_stores_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_stores_description");
        t_detail_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_details_description");
        t_buy_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_buy");
        t_cost_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_cost_description");

        // A positive propertyplayer_id is treated as an owned city: owner name, family and both
        // emblems are shown, otherwise all four are hidden.
        if(data.propertyplayer_id > 0)
        {
            i_propertyplayer_emblem.sprite = Resources.Load<Sprite>("emblem/" + data.propertyplayer_simbol.Replace(".png", string.Empty));
            t_propertyplayer_name.text = data.propertyplayer_name;
            t_propertyplayer_familyname.text = data.propertyplayer_family_name;
            i_familyemblem.sprite = Resources.Load<Sprite>("emblem_custom/" + data.propertyplayer_family_emblem);

            t_propertyplayer_name.gameObject.SetActive(true);
            t_propertyplayer_familyname.gameObject.SetActive(true);
            i_familyemblem.gameObject.SetActive(true);
            i_propertyplayer_emblem.gameObject.SetActive(true);

        }
        else
        {
            t_propertyplayer_name.gameObject.SetActive(false);
            t_propertyplayer_familyname.gameObject.SetActive(false);
            i_familyemblem.gameObject.SetActive(false);
            i_propertyplayer_emblem.gameObject.SetActive(false);
        }

        // The inventory is fetched in the background while the store rows are built below, so rows
        // opened before it arrives get no inventory entry.
        StartCoroutine(get_listItem(status =>
        {
            if (status != 0)
            {
            }
        }));

        // Rows from a previously opened city are destroyed first so the list does not accumulate.
        foreach (Transform t in GameObject.Find("p_background_liststore").transform) Destroy(t.gameObject);

        foreach (Store level_store in load_interface.InventoryConfigurations.store_configuration.stores)
        {
            // Only the store groups whose level equals the city's point value contribute stores.
            if (level_store.level == data.point)
            {
                // The store field is a comma-separated id list, for example "3,7,12" becomes [3,
                // 7, 12]; a non-numeric entry makes Convert.ToInt32 throw and stops Open at this
                // point.
                List<int> store_ids = new List<int>(Array.ConvertAll(level_store.store.Split(','), s => Convert.ToInt32(s)));

                foreach (int store_id in store_ids)
                {
                    // Each id is matched against every store configuration, so an id listed twice
                    // produces two rows and an id with no configuration produces none.
                    foreach (StoresConfiguration store_config in load_interface.InventoryConfigurations.store_configuration.inventory_configurations.stores_configurations)
                    {
                        if (store_config.store_id == store_id)
                        {
                            GameObject store_row = Instantiate(store_prefab);

                            Store_Controller instanceController = store_row.GetComponent<Store_Controller>();

                            if (instanceController == null)
                            {
                                Debug.LogError("Store Controll errore");
                                // Returning here stops building any remaining rows and skips the
                                // layout step below.
                                return;
                            }

                           
                            instanceController.Init(store_config);
                        }

                    }
                }
            }
        }

        RectTransform rect = GameObject.Find("p_background_liststore").GetComponent<RectTransform>();
        // Forcing a canvas update runs the pending layout of the new rows before the anchored
        // position is set.
        Canvas.ForceUpdateCanvases();
        rect.anchoredPosition = new Vector2(0, -6000);
    }


    /// <summary>
    /// Posts the player and language ids as JSON in a url-encoded form field named request and
    /// stores the parsed reply in listItem.
    /// </summary>
    IEnumerator get_listItem(System.Action<int> callback)
    {
        int doned = 0;

        Global globaldata = new Global();

        // Creazione Chiamata per far ricevere al player la sua lista di oggetti
        Get_ListItem requestItem = new Get_ListItem();

        requestItem.player_id = load_interface.PlayerLogged.player_id;
        requestItem.language_id = Singleton<DIC>.Instance.language_id;

        string serialized = JsonConvert.SerializeObject(requestItem);

        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/Get_Inventory"), HTTPMethods.Post);

        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();

        // HTTPRequest is itself an enumerator, so this waits until the request reaches a final
        // state.
        yield return StartCoroutine(request);

        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    if (request.Response.DataAsText != null)
                    {
                        listItem = JsonConvert.DeserializeObject<List_Item_Stock>(request.Response.DataAsText);
                        doned = 1;
                    }
                    // The callback is invoked only in this successful-response branch, with 1 when
                    // a body was parsed and 0 when the text was null; the other states only log.
                    callback(doned);

                }
                else
                    Debug.LogWarning(String.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                    request.Response.StatusCode,
                                                    request.Response.Message,
                                                    request.Response.DataAsText));
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Rebuilds the item rows for one store and resets the cost display and buy button, which stays
    /// disabled until Update_Money sees a positive total.
    /// </summary>
    public void Get_Stores_Inventory(StoresConfiguration store)
    {
        data_original_store = store;

        OperationCost = 0;
        t_gold_operation.text = "0";
        t_silver_operation.text = "0";
        t_bronze_operation.text = "0";
        i_buy.sprite = Resources.Load<Sprite>("button/compragrey");
        t_gold_operation.color = Color.white;
        t_silver_operation.color = Color.white;
        t_bronze_operation.color = Color.white;
        b_buy.interactable = false;

        // Store 1054 takes the selling labels here, and the sell paths in Update_Money and
        // Store_Moviment_Item; every other store uses the buy labels.
        if (store.store_id != 1054)
        {
            t_buy_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_buy");
            t_detail_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_details_description");
            t_cost_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_cost_description");
        }
        else
        {
            t_buy_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_sell");
            t_detail_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_inventory");
            t_cost_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_sell_description");
        }

        // Old item rows are destroyed first because Store_Moviment_Item later walks every child of
        // this panel as a row.
        foreach (Transform t in GameObject.Find("p_background_details").transform) Destroy(t.gameObject);

        foreach (StoresConfiguration store_config in load_interface.InventoryConfigurations.store_configuration.inventory_configurations.stores_configurations)
        {
            // Stores with a null item list are skipped instead of throwing in the loop.
            if (store_config.store_id == store.store_id && store_config.item != null)
            {
                foreach (Item _item in store_config.item)
                {
                    GameObject item_row = Instantiate(store_item_prefab);
                    Store_Item_Controller instanceController = item_row.GetComponent<Store_Item_Controller>();

                    if (instanceController == null)
                    {
                        Debug.LogError("Store Item Controll errore");
                        return;
                    }

                    

                    Item_Stock _item_stock = listItem?.List_Item?.Find(x => x.object_id == _item.object_id); // none while the inventory is not in

                    // Each row receives the catalogue item, the city and store ids, the player's
                    // inventory entry for that object (possibly null) and the fortress level.
                    instanceController.Init(_item, data_original.object_id, data_original_store.store_id, _item_stock, fortresslevel);

                }

            }
        }

        RectTransform rect = p_background_details.GetComponent<RectTransform>();
        Canvas.ForceUpdateCanvases();
        rect.anchoredPosition = new Vector2(0, -2000);
    }

    /// <summary>
    /// Adds a signed delta to the running cost and refreshes the coin display, text colours and buy
    /// button.
    /// </summary>
    public void Update_Money(int money)
    {
        OperationCost = OperationCost + money;

        PlayerMoney PlayerCost = new PlayerMoney();

        PlayerCost = MoneyConverter.conversion(OperationCost);

        t_gold_operation.text = PlayerCost.gold.ToString("n0").Replace(",", ".");
        t_silver_operation.text = PlayerCost.silver.ToString();
        t_bronze_operation.text = PlayerCost.bronze.ToString();

        // A positive total turns the button on; for example, 120 against 100 money in a buying
        // store turns the text red and switches the button off again.
        if (OperationCost > 0)
        {
            b_buy.enabled = true;
            i_buy.sprite = Resources.Load<Sprite>("button/compraoff");
            // Selling never checks the player's money, because the total is paid to the player.
            if (data_original_store.store_id != 1054)
            {
                if (OperationCost <= load_interface.PlayerInGameData.PlayeringameInformations.money)
                {
                    t_gold_operation.color = Color.white;
                    t_silver_operation.color = Color.white;
                    t_bronze_operation.color = Color.white;
                }
                else
                {
                    t_gold_operation.color = Color.red;
                    t_silver_operation.color = Color.red;
                    t_bronze_operation.color = Color.red;

                    i_buy.sprite = Resources.Load<Sprite>("button/compragrey");
                    b_buy.enabled = false;
                }
            }
        }
        else
        {
            i_buy.sprite = Resources.Load<Sprite>("button/compragrey");
            t_gold_operation.color = Color.white;
            t_silver_operation.color = Color.white;
            t_bronze_operation.color = Color.white;

            b_buy.enabled = false;
        }

        // interactable follows only the sign of the total, while enabled above also reflects the
        // funds check.
        if (OperationCost > 0) b_buy.interactable = true;
        else b_buy.interactable = false;
    }

    /// <summary>
    /// Converts every row with a chosen quantity into a Move_Stock, applies the result to money and
    /// shop stock before the server answers, and rolls both back if the server reports no move.
    /// </summary>
    public void Store_Moviment_Item()
    {
        numeroOggetti = 0;

        // Reperisco una lista degli oggetti
        foreach (Transform tItem in GameObject.Find("p_background_details").transform)
        {
            // Every child of the details panel is read as an item row, which relies on
            // Get_Stores_Inventory having filled it only with item rows.
            Store_Item_Controller instanceController = tItem.GetComponent<Store_Item_Controller>();

            if (instanceController.qta > 0)
            {
                // oggetto salvato sul database
                Move_Stock stock_move = new Move_Stock();

                stock_move.city_id = data_original.object_id;
                stock_move.store_id = data_original_store.store_id;
                stock_move.object_id = instanceController.originalItem.object_id;
                stock_move.player_id = load_interface.PlayerLogged.player_id;

                // aggiornamento grafico dell'inventario interno visibile al giocatore
                instanceController.qta_now = instanceController.qta_now - instanceController.qta;

                instanceController.t_stock.text = instanceController.qta_now.ToString("n0").Replace(",", ".");


                // Selling sends a negative quantity and earns sell_value; for example, 2 items at
                // 40 give qta -2 and add 80 to Balance.
                if (data_original_store.store_id == 1054)
                {

                    stock_move.qta = instanceController.qta * (-1);
                    Balance = Balance + (instanceController.qta * instanceController.sell_value);
                }
                else
                {

                    // Buying sends a positive quantity and costs buy_value, for example 3 items at
                    // 50 add 150 to Balance, and the shop's own stock entry for this city, store
                    // and object is lowered by 3.
                    stock_move.qta = instanceController.qta;
                    Balance = Balance + (instanceController.qta * instanceController.buy_value);

                    foreach (Item_Created item in load_interface.ListItem.ItemCreated)
                    {
                        if (item.city_id == data_original.object_id && item.store_id == data_original_store.store_id && item.object_id == instanceController.originalItem.object_id)
                        {
                            item.inventory = item.inventory - instanceController.qta;
                        }
                    }

                }

                stock_move.buy_price = instanceController.buy_value;
                stock_move.sell_price = instanceController.sell_value;

                list.listStock.Add(stock_move);

                numeroOggetti = numeroOggetti + instanceController.qta;

                // Clearing the row's quantity keeps a second press from sending the same selection
                // again.
                instanceController.i_qta.text = "0";
                instanceController.qta = 0;

            }

        }

        MonoBehaviour.print("Bilancio: " + Balance);
      
        int bilancio;

        // With 1000 money, the buy of 150 leaves 850, while the sale of 80 gives 1080.
        if (data_original_store.store_id == 1054)
        {
            bilancio = load_interface.PlayerInGameData.PlayeringameInformations.money + Balance;
        }
        else
        {
            bilancio = load_interface.PlayerInGameData.PlayeringameInformations.money - Balance;
        }

        // The old money and a copy of the moves are kept because list is cleared before the server
        // answers, and the rollback needs both.
        int money_before = load_interface.PlayerInGameData.PlayeringameInformations.money;
        List<Move_Stock> moved = new List<Move_Stock>(list.listStock);

        load_interface.PlayerInGameData.PlayeringameInformations.money = bilancio;

        Singleton<load_interface>.Instance.ShowPlayerMoney(bilancio);

        MonoBehaviour.print("Nuovo Bilancio: " + bilancio);

        // StartCoroutine runs Send_Stock_Move up to its first yield immediately, so list is
        // serialized and sent before the Clear below empties it.
        StartCoroutine(Send_Stock_Move(status =>
        {
            if (status != 0)
            {
                Singleton<load_interface>.Instance.t_number_inventory.text = numeroOggetti.ToString();
                UI_inventory_panel.gameObject.SetActive(true);

                // reloaded once the server has made the move
                StartCoroutine(get_listItem(status_item =>
                {
                    if (status_item != 0)
                    {
                    }
                }));
            }
            else
            {
                // the server made no move: money, the shop's stock and the rows go back as they were
                load_interface.PlayerInGameData.PlayeringameInformations.money += money_before - bilancio;
                Singleton<load_interface>.Instance.ShowPlayerMoney(load_interface.PlayerInGameData.PlayeringameInformations.money);
                // Only buy moves restore shop stock, adding back the quantity subtracted earlier;
                // sell moves never touched it. Rebuilding the rows then discards the lowered
                // qta_now values.
                foreach (Move_Stock move in moved)
                    foreach (Item_Created item in load_interface.ListItem.ItemCreated)
                        if (move.store_id != 1054 && item.city_id == move.city_id && item.store_id == move.store_id && item.object_id == move.object_id)
                            item.inventory = item.inventory + move.qta;
                Get_Stores_Inventory(data_original_store);
            }
        }));

        StopCoroutine("Send_Stock_Move");

        // The pending list, display and totals are reset right after the send starts, so the next
        // selection starts from zero.
        list.listStock.Clear();
        t_bronze_operation.text = "0";
        t_gold_operation.text = "0";
        t_silver_operation.text = "0";

        Balance = 0;
        OperationCost = 0;

        b_buy.interactable = false;
    }

    /// <summary>
    /// Posts every pending move in list as one JSON form field and reports 1 only when the server
    /// returned a success status.
    /// </summary>
    IEnumerator Send_Stock_Move(System.Action<int> callback)
    {
        int doned = 0;

        Global globaldata = new Global();

        string serialized = JsonConvert.SerializeObject(list);

        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/MoveList_Move_Stock"), HTTPMethods.Post);

        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();

        // Waits on the request enumerator until the request has ended in one of the states handled
        // below.
        yield return StartCoroutine(request);

        switch (request.State)
        {
            case HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;

                }
                else
                    Debug.LogWarning(String.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                    request.Response.StatusCode,
                                                    request.Response.Message,
                                                    request.Response.DataAsText));
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Connecting to the server is timed out.
            case HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
        callback(doned); // 0 when the server made no move
    }

    /// <summary>
    /// Unity's editor calls a method with this name when the component is reset; here it does
    /// nothing.
    /// </summary>
    public void Reset()
    {

    }

    /// <summary>
    /// Destroys the store and item rows so that the next Open starts with empty panels, then hides
    /// the controller's object.
    /// </summary>
    public void Close()
    {
        foreach (Transform t in GameObject.Find("p_background_liststore").transform) Destroy(t.gameObject);
        foreach (Transform t in GameObject.Find("p_background_details").transform) Destroy(t.gameObject);
        gameObject.SetActive(false);
    }
}
