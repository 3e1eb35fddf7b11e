/*
 * Shows one inventory stock entry and lets the player use it. Init fills the row from an
 * Item_Stock and keeps it in originalItem. UseItem builds a single stock move from that item and
 * the toggle, puts it in _list and starts Send_Stock_Move, which posts the list to the server.
 * Local money changes, the special handling for one item and the inventory refresh happen only in
 * the callback after a success response. Any other outcome is logged and leaves local state
 * unchanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

public class Inventory_Item_Controller : MonoBehaviour
{
    public Item_Stock Item
    {
        get;
        private set;
    }

    public Image i_item;
    public Text t_description;
    public Text t_stock;
    public Text t_stock_description;
    public Text l_check;
    public Toggle t_check;
    public Text t_use_stock;
    public Button b_use;
    public Item_Stock originalItem;
    /// <summary>
    /// Each UseItem call puts its one move here, and Send_Stock_Move serializes the list.
    /// </summary>
    public List_Move_Stock _list = new List_Move_Stock();

    /// <summary>
    /// Must run before UseItem, which reads originalItem. The row is attached under the object
    /// named p_background_details, so that object has to exist in the scene.
    /// </summary>
    public void Init(Item_Stock Item)
    {
        originalItem = Item;
        gameObject.name = "object_item_" + Item.object_id;
        var container = GameObject.Find("p_background_details");
        gameObject.transform.SetParent(container.transform);
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 100);
        gameObject.transform.localScale = new Vector3(1, 1, 1);
        t_stock_description.text = Singleton<DIC>.Instance.LMan.getString("show_city_item_stock");
        t_use_stock.text = Singleton<DIC>.Instance.LMan.getString("t_inventory_use");
        i_item.sprite = Resources.Load<Sprite>(Item.image);
        t_description.text = Singleton<DIC>.Instance.LMan.getString("obj_" + Item.object_id);
        // Formats the count with group separators and turns commas into dots, so 12345 shows as
        // "12.345" under a culture that groups with commas.
        t_stock.text = Item.qta.ToString("n0").Replace(",", ".");
        l_check.text = Singleton<DIC>.Instance.LMan.getString("show_city_item_checkall");
        // Items of type 20 get no use button, toggle or use label, so UseItem can't be triggered
        // from this row.
        if (Item.object_type_id == 20)
        {
            b_use.gameObject.SetActive(false);
            t_check.gameObject.SetActive(false);
            t_use_stock.gameObject.SetActive(false); 
        }
    }

    public void UseItem()
    {
        var stock_move = new Move_Stock();
        // City and store ids, and both prices below, are sent as 0; only the object, player and
        // quantity vary between moves.
        stock_move.city_id = 0;
        stock_move.store_id = 0;
        stock_move.object_id = originalItem.object_id;
        stock_move.player_id = load_interface.PlayerLogged.player_id;
        // When checked, the move sends originalItem.qta (a stock of 7 sends 7). When unchecked, it
        // always sends 1.
        if (t_check.isOn)
        {
            stock_move.qta = originalItem.qta;
        }
        else
        {
            stock_move.qta = 1;
        }

        stock_move.buy_price = 0;
        stock_move.sell_price = 0;
        _list.listStock.Clear(); // an earlier use, sent or failed, is not sent again
        _list.listStock.Add(stock_move);

        StartCoroutine(
          Send_Stock_Move((status) =>
          {
              // Send_Stock_Move calls back only with 1 after a success response, so everything in
              // this block is the success path.
              if (status != 0)
              {
                  int money = 0;
                  // Items 980, 981 and 982 add a fixed sum to the locally held money: 4,800,000,
                  // 1,920,000 and 720,000 respectively. The server response is not read for this.
                  if (originalItem.object_id == 980 || originalItem.object_id == 981 || originalItem.object_id == 982)
                  {
                      if(originalItem.object_id == 980)
                      {
                          money = 480 * 10000; 
                      }
                      if(originalItem.object_id == 981)
                      {
                          money = 80 * 24 * 1000; 
                      }
                      if(originalItem.object_id == 982)
                      {
                          money = 30 * 24 * 1000; 
                      }
                       
                      int newvalue=load_interface.PlayerInGameData.PlayeringameInformations.money + money;

                       load_interface.PlayerInGameData.PlayeringameInformations.money =  newvalue;
                  }
                  // Item 1060 closes the inventory and starts the Family phase; the Show_Inventory
                  // call below still runs after it.
                  if (originalItem.object_id == 1060)
                  {
                      Singleton<Player>.Instance.Close_Inventory();
                      Family.Instance().StartPhase();
                  }
                  // Every successful use ends by calling Show_Inventory with this item's object
                  // type.
                  Singleton<Player>.Instance.Show_Inventory(originalItem.object_type_id);
              }
          })
         );
        StopCoroutine("Send_Stock_Move");

    }
    /// <summary>
    /// Posts _list as JSON in the url-encoded form field "request" to UseList_Move_Stock under
    /// http_path_v2. StartCoroutine runs this body up to its first yield at once, so _list is
    /// serialized before UseItem returns.
    /// </summary>
    private IEnumerator Send_Stock_Move(Action<int> callback)
    {
        int doned = 0;
        Global globaldata = new Global();
        var serialized = JsonConvert.SerializeObject(_list);
        HTTPRequest request = new HTTPRequest(new Uri(globaldata.http_path_v2 + "/UseList_Move_Stock"), HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();
        yield return StartCoroutine(request);
        switch (request.State)
        {
            case HTTPRequestStates.Finished:

                // A finished request with a non-success status code is only logged; the callback
                // is not called.
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);

                }
                else
                {
                    Debug.LogWarning(
                        string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                      request.Response.StatusCode,
                                      request.Response.Message,
                                      request.Response.DataAsText));
                };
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

}
