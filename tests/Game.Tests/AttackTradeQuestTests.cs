/*
 * Scripts whole game sessions for city attacks, store trades, quests and garrison reinforcement.
 * Each test builds a Game, sometimes editing its data files through the change callback first. It
 * then drives the game with Run command strings that name an object and a method, or an action
 * such as click, slide or type. Finally it checks shown texts, button states, requests read back
 * with Game.Sent and files read back with Game.SavedFile. Tests that need a known item price list
 * clear load_interface.ListItem.ItemCreated before creating the game, because that list is reached
 * without any Game instance.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using UnityEngine.UI;
using Xunit;

public class AttackTradeQuestTests
{
    // The device's quest file, written into the fresh save folder before the game starts.
    static Game WithQuests(params string[] quests) => new Game(change: _ =>
        File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("SAVE_DIR"), "missionData.p4"), "{\"City\":[" + string.Join(",", quests) + "]}"));
    /// <summary>
    /// Builds one quest with fixed state 1, face, reward 300, family reputation 3 and sabotage item
    /// 2. end_start is now plus the given minutes in round-trip form, so -1 gives a quest that
    /// ended a minute ago and 5 / 60.0 gives one that ends in five seconds. needs is raw JSON
    /// spliced in before the closing brace, so it must start with a comma.
    /// </summary>
    static string Quest(string uid, int city, int type, int accepted, double minutes, string needs = "") =>
        $"{{\"mission_uid\":\"{uid}\",\"city_id\":{city},\"type_id\":{type},\"accepted\":{accepted},\"state\":1,\"face\":\"07\",\"reward_money\":300,\"reputation_family\":3,\"obj_sabotage\":2,\"end_start\":\"{DateTime.Now.AddMinutes(minutes):o}\"{needs}}}";
    /// <summary>
    /// Joins the gold, silver and bronze texts of one row with spaces, as "0 4 2".
    /// </summary>
    static string Coins(string row) => Game.Text(row + "/t_gold") + " " + Game.Text(row + "/t_silver") + " " + Game.Text(row + "/t_bronze");

    [Fact]
    public void Attack_sends_the_battle_saves_it_and_starts_the_march()
    {
        using var game = new Game();
        // Going to 100 and back to 0 makes the troop slider report 0 as a change, because the stub
        // Slider fires onValueChanged only when its value differs.
        game.Run("obj_104 OnClick").Run("InfoPanelController Conquest").Run("slide npc_14/s_value 100").Run("slide npc_14/s_value 0");
        Assert.False(Game.Get<Button>("b_start").interactable); // no troops: no chance of victory
        // The eighth option's label must match DIC.Instance.LMan's string for obj_939.
        Assert.Equal(DIC.Instance.LMan.getString("obj_939"), Game.Text("option8/t_option"));
        // With the slider back at 100 archers, options 1, 6 and 7 are picked before the battle is
        // confirmed.
        game.Run("slide npc_14/s_value 100").Run("click option1/b_option").Run("click option6/b_option").Run("click option7/b_option")
            .Run("Battle get_confirm").Run("Battle confirm_yes");
        var sent = Game.Sent("Battle_System");
        Assert.Contains("\"costo\":1800,\"duration\":510", sent); // 100 archers x 12 x 1.5 (horses); (4200 steps + 6000) x 0.5 / 10 (family rank 2)
        Assert.Contains("\"obj_939\":0,\"obj_894\":1,\"obj_928\":0,\"obj_950\":1,\"obj_917\":0", sent); // options 6 and 7: swords and pikes
        Assert.Contains("\"p_14\":100", sent);
        // The battle_uid carried by the request must turn up both in the saved battle file and as
        // the name of a scene object.
        var uid = (string)JObject.Parse(sent)["battle_uid"];
        Assert.Contains(uid, Game.SavedFile("battleData.p4"));
        Assert.NotNull(Game.Obj(uid));
        Assert.False(Game.Obj("Battle").activeSelf);
    }

    [Fact]
    public void Selling_goods_in_a_city_market()
    {
        using var game = new Game();
        // Two addQta calls on item 894 in store 1054 make a sale of two, which Store_Moviment_Item
        // then sends.
        game.Run("obj_104 OnClick").Run("InfoPanelController Enter").Run("store_1054 SelectStore")
            .Run("object_item_894 addQta").Run("object_item_894 addQta").Run("cityController Store_Moviment_Item");
        Assert.Contains("\"store_id\":1054,\"object_id\":894,\"player_id\":7,\"qta\":-2", Game.Sent("MoveList_Move_Stock"));
        // The stock is 10 before the sale, as the failed-trade case shows, less the 2 sold.
        Assert.Equal("8", Game.Text("object_item_894/t_stock"));
        Assert.Equal("2", Game.Text("load_interface/t_number_inventory"));
        // The panel is closed and store 1054 is reopened from city 102, so the second move must
        // carry city 102 rather than the city first visited.
        game.Run("cityController Close").Run("obj_102 OnClick").Run("InfoPanelController Enter").Run("store_1054 SelectStore")
            .Run("object_item_894 addQta").Run("cityController Store_Moviment_Item");
        Assert.Contains("\"city_id\":102,\"store_id\":1054,\"object_id\":894", Game.Sent("MoveList_Move_Stock")); // the store panel opens again
    }

    [Theory]
    [InlineData(1054, 894, "10")] // selling: the player's own stock
    [InlineData(1055, 1053, "5")] // buying: the shop's stock
    public void A_failed_trade_keeps_money_and_stock(int store, int item, string stock)
    {
        // Replaces whatever price rows earlier tests left with one known row: store 1055 in city
        // 104 stocks 5 of item 1053 at 40 to buy and 30 to sell, and the buying case expects that
        // stock to stay at 5.
        load_interface.ListItem.ItemCreated.Clear();
        load_interface.ListItem.ItemCreated.Add(new Item_Created { city_id = 104, store_id = 1055, object_id = 1053, inventory = 5, price_buy = 40, price_sell = 30 });
        // Deletes the data file named after the MoveList_Move_Stock endpoint, so the trade request
        // has no prepared reply.
        using var game = new Game(change: d => File.Delete(Path.Combine(d, "MoveList_Move_Stock.json")));
        (int money, string shown) = (load_interface.PlayerInGameData.PlayeringameInformations.money, Game.Text("Missions/t_gold"));
        // The store and item come from the theory row: either selling 894 at store 1054 or buying
        // 1053 at store 1055, two units each time.
        game.Run("obj_104 OnClick").Run("InfoPanelController Enter").Run($"store_{store} SelectStore")
            .Run($"object_item_{item} addQta").Run($"object_item_{item} addQta").Run("cityController Store_Moviment_Item");
        Assert.Equal((money, shown), (load_interface.PlayerInGameData.PlayeringameInformations.money, Game.Text("Missions/t_gold")));
        Assert.Equal(stock, Game.Text($"object_item_{item}/t_stock"));
    }

    [Fact]
    public void Store_lists_its_goods_without_the_inventory()
    {
        // Even without the Get_Inventory reply, the store must still list its own goods, such as
        // Bread for item 1052.
        using var game = new Game(change: d => File.Delete(Path.Combine(d, "Get_Inventory.json")));
        game.Run("obj_104 OnClick").Run("InfoPanelController Enter").Run("store_1055 SelectStore");
        Assert.Equal("Bread", Game.Text("object_item_1052/t_item"));
    }

    [Fact]
    public void Finished_quest_pays_and_a_new_one_is_accepted()
    {
        // late is taken before the game is built, so start-up time counts toward the five seconds.
        var late = DateTime.Now.AddSeconds(5); // two quests still open at the start, whose time then runs out
        // quest-done, in city 110, is accepted and ended a minute ago, so it pays at start-up.
        // quest-new, in city 111, asks for 50 troops of profession 14 and has five minutes left.
        // The two late quests, in cities 109 and 108, have five seconds left.
        using var game = WithQuests(Quest("quest-done", 110, 1, 1, -1), Quest("quest-new", 111, 0, 0, 5, ",\"ForceType\":[{\"profession_id\":14,\"qta\":50}]"),
            Quest("quest-late", 109, 1, 0, 5 / 60.0), Quest("quest-late-troops", 108, 0, 0, 5 / 60.0, ",\"ForceType\":[{\"profession_id\":14,\"qta\":50}]"));
        Assert.Contains("\"money\":300", Game.Sent("Update_PlayerRewards"));
        // Waits until one second past the two short deadlines.
        System.Threading.Thread.Sleep(late.AddSeconds(1) - DateTime.Now);
        // Both expired quests must refuse acceptance, whether or not they ask for troops.
        foreach (var city in new[] { 109, 108 })
        {
            game.Run($"obj_{city} OnClick").Run("InfoPanelController Quest");
            Assert.False(Game.Get<Button>("b_accept").interactable);
        }
        Assert.Equal("105", Game.Text("Missions/t_gold")); // 25000 + 300
        // Accepting in city 111 must save quest-new first in the list and marked accepted, show
        // the i_accepted marker, ask for a movement step toward 111 and create an object named
        // after the quest.
        game.Run("obj_111 OnClick").Run("InfoPanelController Quest").Run("mission_111 accept_mission");
        var quest = JObject.Parse(Game.SavedFile("missionData.p4"))["City"][0];
        Assert.Equal(("quest-new", 1), ((string)quest["mission_uid"], (int)quest["accepted"]));
        Assert.True(Game.Obj("obj_111").transform.Find("i_accepted").gameObject.activeSelf);
        Assert.Contains("\"object_id_target\":111", Game.Sent("GetMoviment_Step"));
        Assert.NotNull(Game.Obj("quest-new"));
    }

    [Fact]
    public void Battle_chance_cost_and_time_follow_troops_options_and_money()
    {
        using var game = new Game();
        game.Run("obj_104 OnClick").Run("InfoPanelController Conquest");
        // Each pair becomes a slide command, so "14 400" turns into "slide npc_14/s_value 400".
        foreach (var s in new[] { "14 400", "23 250", "15 600", "24 250" }) game.Run("slide npc_" + s.Replace(" ", "/s_value "));
        game.Run("click option2/b_option").Run("click option3/b_option");
        Assert.Equal("89 5 0", Coins("Battle")); // 17850 x 1.2 (capture); the item's cost 0 leaves it
        Assert.Equal("00:20:24", Game.Text("Battle/t_sum_time_value")); // 10200 x 1.2 / 10
        game.Run("slide npc_16/s_value 180");
        Assert.False(Game.Get<Button>("b_start").interactable); // 25740 > 25000
        // npc_16 is set back to 0 before confirming, so the chances sent cover only the four rows
        // set at the start.
        game.Run("slide npc_16/s_value 0").Run("Battle confirm_yes");
        // (4650 + 400 item) / 4360 defence / 1.6; lose 100 - victory + 14 malus of the items left out
        Assert.Contains("\"percentage_victory\":\"72.39\",\"percentage_lose\":\"41.61\"", Game.Sent("Battle_System"));
    }

    [Fact]
    public void Garrison_row_costs_troops_and_items()
    {
        using var game = new Game();
        game.Run("obj_101 OnClick").Run("InfoPanelController Open_Confirm_Base").Run("slide p14/s_value 32");
        Assert.Equal("3", Game.Text("InfoPanelController/t_costmoneyreinforce")); // (32 x 12 + 568 of the garrison's other rows) / 240
        game.Run("slide o894/s_value 10").Run("slide o950/s_value 2");
        Assert.Equal("4", Game.Text("InfoPanelController/t_costmoneyreinforce")); // + 10 items x 1
        game.Run("type p16/i_field 190").Run("type o894/i_field 12"); // typed up to the slider's cap: free plus those already in the garrison
        // The typed values must reach each row's _qta, not only its input field.
        var panel = Game.Get<InfoPanelController>("InfoPanelController");
        Assert.Equal((190, 12), (panel.p16._qta, panel.o894._qta));
    }

    [Fact]
    public void New_quests_come_in_every_kind_and_reach_the_last_city()
    {
        using var game = new Game(change: d =>
        {
            var map = Path.Combine(d, "InMapElement_2.json"); // 101-109 turn fortresses: only 110 and 111 can get quests
            // 10\d matches objects 100 to 109, and each of their point numbers becomes 30. ${1} is
            // used instead of $1 because the replacement goes on with digits, which $130 would
            // read as group 130.
            File.WriteAllText(map, Regex.Replace(File.ReadAllText(map), "(\"object_id\":10\\d,\"point\":)\\d+", "${1}30"));
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("SAVE_DIR"), "missionData.p4"), "{\"City\":[]}"); // 40 new quests
        });
        // The generated list must include the last city, 111, quest type 3 and sabotage item 5.
        var quests = JObject.Parse(Game.SavedFile("missionData.p4"))["City"];
        Assert.Contains(quests, q => (int)q["city_id"] == 111);
        Assert.Contains(quests, q => (int)q["type_id"] == 3);
        Assert.Contains(quests, q => (int)q["obj_sabotage"] == 5); // the fifth sabotage item, 885
    }

    [Theory]
    [InlineData(0, ",\"ForceType\":[{\"profession_id\":14,\"qta\":400}]", true)] // exactly the 400 free
    [InlineData(0, ",\"ForceType\":[{\"profession_id\":14,\"qta\":300},{\"profession_id\":14,\"qta\":300}]", false)] // the first row holds 300
    [InlineData(2, ",\"ResourceType\":[{\"object_id\":1053,\"qta\":12}]", true)] // owns exactly 12
    [InlineData(2, ",\"ResourceType\":[{\"object_id\":1053,\"qta\":11},{\"object_id\":960,\"qta\":5}]", true)]
    public void Quest_accept_needs_the_troops_or_goods_asked(int type, string needs, bool enabled)
    {
        // Type 0 quests ask for troops through ForceType and type 2 quests ask for goods through
        // ResourceType, as the theory data pairs them. The quest sits in city 111 with five
        // minutes left.
        using var game = WithQuests(Quest("quest-check", 111, type, 0, 5, needs));
        game.Run("obj_111 OnClick").Run("InfoPanelController Quest");
        Assert.Equal(enabled, Game.Get<Button>("b_accept").interactable);
    }

    [Theory]
    [InlineData(108, "0 0 10", "0 7 6")] // fortress level 4: buys 80% cheaper, sells 80% dearer
    [InlineData(104, "0 4 2", "0 4 2")]
    public void Store_prices_follow_the_fortress_level(int city, string buy, string sell)
    {
        load_interface.ListItem.ItemCreated.Clear(); // a fresh device: no prices made yet
        // Each Replace sets the value before min_sell_price and both sell bounds of one price
        // range to 50, so each range has equal bounds when prices are made for a fresh device.
        using var game = new Game(change: d => File.WriteAllText(Path.Combine(d, "shop.txt"), File.ReadAllText(Path.Combine(d, "shop.txt"))
            .Replace("36,\"min_sell_price\":24,\"max_sell_price\":60", "50,\"min_sell_price\":50,\"max_sell_price\":50")
            .Replace("0,\"min_sell_price\":24,\"max_sell_price\":48", "0,\"min_sell_price\":50,\"max_sell_price\":50")));
        // Store 1055 shows the buying price of item 1053 and store 1054 the selling price, both in
        // coins for the given city.
        game.Run($"obj_{city} OnClick").Run("InfoPanelController Enter").Run("store_1055 SelectStore");
        Assert.Equal(buy, Coins("object_item_1053"));
        game.Run("store_1054 SelectStore");
        Assert.Equal(sell, Coins("object_item_1053"));
    }
}
