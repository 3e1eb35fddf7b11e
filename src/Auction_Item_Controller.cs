/*
 * Drives one auction entry. Init fills the panel from an Auction record, Update counts its
 * remaining time down every frame, and PutBid posts the next bid to the server and asks the player
 * singleton to refresh auctions on success. originalItem is set at the start of Init and is the
 * shared state read by show_time, PutBid and the bid request, so Init must run before the others.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class Auction_Item_Controller : MonoBehaviour
{

    // COMPONENT:
    public Text t_number;
    public Image i_auction;
    public Text t_auction;
    public Text t_time_description;
    public Text t_production_description;
    public Text t_bid_description;
    public Text t_bid_description_action;

    // BID INFORMATIONS
    public Text t_city;
    public Text t_time;

    // PRODUCTION
    public Text t_oro_production;
    public Text t_argento_production;
    public Text t_bronzo_production;

    // NEXT BID
    public Text t_oro_bid;
    public Text t_argento_bid;
    public Text t_bronzo_bid;

    // ACTUAL PLAYER
    public Text t_actual_bid;
    public Image i_actual_bid;
    public Image i_actual_family_bid;

    // AUCTION PRODUCTION ITEMS
    public Image i_production_1;
    public Text t_description_1;
    public Text t_qta_1;

    public Image i_production_2;
    public Text t_description_2;
    public Text t_qta_2;

    public Image i_production_3;
    public Text t_description_3;
    public Text t_qta_3;

    public Image i_production_4;
    public Text t_description_4;
    public Text t_qta_4;

    // CONTROL
    public Button b_bid;
    public GameObject b_sfondo;

    // OTHER OBJECTS:
    public List_Auction listAuction;

    // VARIABLES
    public int your_bid;
    public int other_bid;
    public int value;
    public Auction originalItem;
    /// <summary>
    /// timer holds the seconds left as a float counted down in Update; timerMax is the starting
    /// value and gates whether Update counts at all.
    /// </summary>
    public float timer;
    public float timerMax;

    // PROPERTY
    public Auction Item { get; private set; }


    static Action<int> jk;

    /// <summary>
    /// Counting runs only when timerMax is above zero, so an auction that starts with no time left
    /// never ticks. Seconds passed to show_time are rounded with Convert.ToInt32, which rounds
    /// halves to even, so 2.5 shows as 2.
    /// </summary>
    void Update()
    {
        if (timerMax > 0)
        {
            timer -= Time.deltaTime;
            show_time(Convert.ToInt32(timer));
            if (timer < 0)
            {
                // Once below zero the timer restarts from 3600 seconds and keeps counting down.
                Debug.Log("timer Zero reached !");
                timer = 3600;
            }
        }
	}

    /// <summary>
    /// In the last 30 seconds of an auction that already has a bidder, the background turns red,
    /// the time is replaced by dashes and bidding is switched off. Otherwise the time shows as
    /// hours, minutes and seconds, without days, so 90000 seconds shows 01:00:00.
    /// </summary>
    private void show_time(int seconds)
    {
        TimeSpan ts = TimeSpan.FromSeconds(seconds);
         Image i_background = b_sfondo.GetComponent<Image>();
        if (seconds < 30 & originalItem.bidplayer_id >0)
        {
            i_background.color = HexToColor("FF0000");
            t_time.text = " ---- ";
            b_bid.interactable = false;
        } else {
            string timeLbl = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
            t_time.text = timeLbl;
        }
    }
	
    public void Init(Auction Item, int progressivo)
    {
        // originalItem must be set before show_time, which reads its bidder id.
        originalItem = Item;
        show_time(Item.second_toend);
        // timer starts from the full second_toend, and Update counts it down from here.
        this.timerMax=Item.second_toend;
        this.timer = this.timerMax;
        // The object is named after the activity id and moved under p_background_auction, with z
        // set to 100 and unit scale.
        this.name = "object_item_" + Item.activity_id;
        GameObject canvas = GameObject.Find("p_background_auction");
        this.gameObject.transform.SetParent(canvas.transform);
        this.gameObject.transform.position = new Vector3(this.gameObject.transform.position.x, this.gameObject.transform.position.y, 100);
        this.gameObject.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        //SHOW INFORMATIONS
        t_auction.text   = Item.industry_type + "\n" + Item.city;
        i_auction.sprite = Resources.Load<Sprite>(Item.object_image);

        t_time_description.text       = DIC.Instance.LMan.getString("t_time_description");
        t_production_description.text = DIC.Instance.LMan.getString("t_production_description");
        t_bid_description.text        = DIC.Instance.LMan.getString("t_bid_description");
        t_bid_description_action.text = DIC.Instance.LMan.getString("t_bid_description_action");
        
        //SHOW BID INFORMATIONS WITH TIMER
        t_city.text = Item.city;
        // The entry number comes from progressivo as passed by the caller, shown as #3 for 3.
        this.t_number.text = "#"+progressivo.ToString();
        //PRODUCTION INFORMATIONS:
        PlayerMoney playerMoneyProduction = new PlayerMoney();
        // MoneyConverter splits the single production amount into gold, silver and bronze parts
        // for the three labels.
        playerMoneyProduction = MoneyConverter.conversion(Item.production_value);

        t_oro_production.text     = playerMoneyProduction.gold.ToString();
        t_argento_production.text = playerMoneyProduction.silver.ToString();
        t_bronzo_production.text  = playerMoneyProduction.bronze.ToString();

        // BIDS INFORMATIONS
        PlayerMoney playerMoneyBid = new PlayerMoney();
        // The next price shown is the sell value before any bid, otherwise the current bid + 5%,
        // as PutBid sends it.
        if (Item.bidplayer_id == 0)
            this.value = Item.sell_value;
        else
            this.value = Item.bid_auction + Convert.ToInt32(Item.bid_auction * 0.05);
        
        // With a current bid of 1000, the next price is 1000 + 50 = 1050, shown split into its
        // three coin parts.
        playerMoneyBid = MoneyConverter.conversion(this.value);
            
        t_oro_bid.text     = playerMoneyBid.gold.ToString();
        t_argento_bid.text = playerMoneyBid.silver.ToString();
        t_bronzo_bid.text  = playerMoneyBid.bronze.ToString();
        
        // ACTUAL BID PLAYER INFORMATIONS:
        t_actual_bid.text        = Item.bidplayer_name;

        // An empty emblem or family image path hides that image instead of loading a sprite.
        if(Item.bidplayer_emblem != string.Empty)
        {
            this.i_actual_bid.gameObject.SetActive(true);
            this.i_actual_bid.sprite = Resources.Load<Sprite>(Item.bidplayer_emblem);
        }
        else
        {
            this.i_actual_bid.gameObject.SetActive(false);
        }

        if(Item.bidplayer_family_image != string.Empty)
        {
            this.i_actual_family_bid.gameObject.SetActive(true);
            this.i_actual_family_bid.sprite = Resources.Load<Sprite>(Item.bidplayer_family_image);
        }
        else
        {
            this.i_actual_family_bid.gameObject.SetActive(false);
        }

        // The default wording set above is replaced for an auction with no bidder. The action text
        // is then replaced again when the logged player holds the top bid, and in that case the
        // bid button is disabled.
        if (Item.bidplayer_id == 0)
        {
            t_bid_description.text        = DIC.Instance.LMan.getString("t_bid_description_first");
            t_bid_description_action.text = DIC.Instance.LMan.getString("t_bid_description_firstaction");
        }
        
        if(Item.bidplayer_id == load_interface.PlayerLogged.player_id)
        {
            t_bid_description_action.text = DIC.Instance.LMan.getString("t_bid_description_youaction");
            b_bid.interactable = false;
        }
        
        // PRODUCTION RESOURCE ITEM:
        if(Item.AuctionProductionList.Count >= 1)
        {
            this.i_production_1.gameObject.SetActive(true);
            i_production_1.sprite = Resources.Load<Sprite>(Item.AuctionProductionList[0].image);
            t_description_1.text  = DIC.Instance.LMan.getString("obj_" + Item.AuctionProductionList[0].resource_id.ToString());
            t_qta_1.text          = Item.AuctionProductionList[0].qta.ToString();
        }
        else {
            this.i_production_1.gameObject.SetActive(false);
        }

        if (Item.AuctionProductionList.Count >= 2)
        {
            this.i_production_2.gameObject.SetActive(true);
            i_production_2.sprite = Resources.Load<Sprite>(Item.AuctionProductionList[1].image);
            t_description_2.text = DIC.Instance.LMan.getString("obj_" + Item.AuctionProductionList[1].resource_id.ToString());
            t_qta_2.text = Item.AuctionProductionList[1].qta.ToString();
        }
        else {
            this.i_production_2.gameObject.SetActive(false);
        }

        if (Item.AuctionProductionList.Count >= 3)
        {
            this.i_production_3.gameObject.SetActive(true);
            i_production_3.sprite = Resources.Load<Sprite>(Item.AuctionProductionList[2].image);
            t_description_3.text = DIC.Instance.LMan.getString("obj_" + Item.AuctionProductionList[2].resource_id.ToString());
            t_qta_3.text = Item.AuctionProductionList[2].qta.ToString();
        }
        else {
            this.i_production_3.gameObject.SetActive(false);
        }

        if (Item.AuctionProductionList.Count >= 4)
        {
            this.i_production_4.gameObject.SetActive(true);
            i_production_4.sprite = Resources.Load<Sprite>(Item.AuctionProductionList[3].image);
            t_description_4.text = DIC.Instance.LMan.getString("obj_" + Item.AuctionProductionList[3].resource_id.ToString());
            t_qta_4.text = Item.AuctionProductionList[3].qta.ToString();
        }
        else {
            this.i_production_4.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// your_bid is recomputed from originalItem with the same rule used for the shown price, then
    /// stored in the field that put_bidAuction serializes. The callback reports 1 only on a
    /// successful response, which triggers the auction refresh; failures only log, so nothing on
    /// screen changes.
    /// </summary>
    public void PutBid()
    {
        if (originalItem.bidplayer_id == 0)
        {
            your_bid = originalItem.sell_value;
        }
        else
        {
            your_bid = originalItem.bid_auction + Convert.ToInt32(originalItem.bid_auction * 0.05);
        }
        StartCoroutine(put_bidAuction((int status) =>
        {
            if (status != 0)
            {
                Singleton<Player>.Instance.Update_Auction();
            }
        }));

        
    }

    // BID FOR THIS ITEM:
    IEnumerator put_bidAuction(Action<int> callback)
    {
        int doned=0;
        Global globaldata = new Global();
        // The bid goes out as one JSON object with the activity id, the logged player id and
        // your_bid, sent url-encoded in a form field named request to the PutBid_Auction endpoint.
        string serialized = Newtonsoft.Json.JsonConvert.SerializeObject(new Put_Bid_Auction { activity_id=originalItem.activity_id, player_id = load_interface.PlayerLogged.player_id, bid =your_bid});
        var request = new BestHTTP.HTTPRequest(new System.Uri(globaldata.http_path_v2 + "/PutBid_Auction"), BestHTTP.HTTPMethods.Post);
        request.FormUsage = BestHTTP.Forms.HTTPFormUsage.UrlEncoded;
        request.AddField("request", serialized);
        request.Send();

        // HTTPRequest can be yielded as a coroutine, so execution resumes here only after the
        // request has finished, failed or timed out.
        yield return StartCoroutine(request);

        // States not listed here fall through with no log and no callback.
        switch (request.State)
        {
            // The request finished without any problem.
            case BestHTTP.HTTPRequestStates.Finished:
                if (request.Response.IsSuccess)
                {
                    doned = 1;
                    callback(doned);
                }
                else // Internal server error
                    Debug.LogWarning(string.Format("Request Finished Successfully, but the server sent an error. Status Code: {0}-{1} Message: {2}",
                                                    request.Response.StatusCode,
                                                    request.Response.Message,
                                                    request.Response.DataAsText));
                break;

            // The request finished with an unexpected error. The request's Exception property may contain more info about the error.
            case BestHTTP.HTTPRequestStates.Error:
                Debug.LogWarning("Request Finished with Error! " + (request.Exception != null ? (request.Exception.Message + "\n" + request.Exception.StackTrace) : "No Exception"));
                break;

            // The request aborted, initiated by the user.
            case BestHTTP.HTTPRequestStates.Aborted:
                Debug.LogWarning("Request Aborted!");
                break;

            // Ceonnecting to the server is timed out.
            case BestHTTP.HTTPRequestStates.ConnectionTimedOut:
                Debug.LogError("Connection Timed Out!");
                break;

            // The request didn't finished in the given time.
            case BestHTTP.HTTPRequestStates.TimedOut:
                Debug.LogError("Processing the request Timed Out!");
                break;
        }
    }

    /// <summary>
    /// Expects at least six hex digits in RRGGBB order and always returns an opaque colour:
    /// "FF0000" gives 255, 0, 0 with alpha 255. A shorter string throws from Substring.
    /// </summary>
    private Color HexToColor(string hex)
    {
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }
}
