/*
 * Checks the player's panels by running '|'-separated command strings through one game, then
 * reading scene text and the last JSON sent to each endpoint. Failure cases delete an endpoint's
 * data file in the change callback before the start, so that request fails while the panel under
 * test stays open. Request counts read the host's received list, which each Game constructor
 * clears.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PlayerPanelTests
{
    /// <summary>
    /// Parent name of the first object with that name, active objects first.
    /// </summary>
    static string Parent(string name) => Game.Obj(name).transform.parent.name;
    /// <summary>
    /// Counts only requests since the last Game was built, since the constructor clears the list.
    /// </summary>
    static int Asked(string endpoint) => GameServerHost.Received.Count(r => r.Endpoint == endpoint);
    /// <summary>
    /// Runs each command in order, each followed by frames until idle, and returns the game so the
    /// call can sit in a using.
    /// </summary>
    static Game Run(Game game, string commands) { foreach (var c in commands.Split('|')) game.Run(c); return game; }

    [Fact]
    public void Messages_list_spy_report_and_send()
    {
        // Reading a message fills the list with four rows and shows the spy report's farm count.
        using var game = Run(new Game(), "Player Show_Messages|message_ Read");
        Assert.Equal(4, Game.Obj("p_background_messages").transform.childCount);
        Assert.Equal("Farms\n2", Game.Text("Player/t59"));
        Run(game, "Player show_message_body|type f_message_destination Bernardo|type f_message_subject Grain|type f_message_text Ten carts|Player send_message");
        // The sender comes from the player data, not from a typed field; sending closes the body
        // panel.
        Assert.Equal("{\"msg_from\":\"Lorenzo\",\"msg_to\":\"Bernardo\",\"subject\":\"Grain\",\"msg_text\":\"Ten carts\"}", Game.Sent("Ins_PMessages"));
        Assert.False(Game.Obj("p_message_body").activeSelf);
    }

    [Fact]
    public void Inventory_tabs_use_and_redeem()
    {
        using var game = Run(new Game(), "Player Show_Inventory 0");
        // Tab 0 lists item 1050, Flour, with quantity 14.
        Assert.Equal(("14", "Flour"), (Game.Text("t_qta_consumable"), Game.Text("object_item_1050/t_description")));
        Run(game, "object_item_1050 UseItem|Player Show_Inventory_store|object_item_982 UseItem");
        // Only the last use is sent: item 982 from the store tab, quantity 1, prices zero.
        Assert.Equal("{\"listStock\":[{\"city_id\":0,\"store_id\":0,\"object_id\":982,\"player_id\":7,\"qta\":1,\"buy_price\":0,\"sell_price\":0}]}", Game.Sent("UseList_Move_Stock"));
        Assert.Equal(745000, load_interface.PlayerInGameData.PlayeringameInformations.money);
        // After item 1060 is used the family rows exist; the typed code goes out with the player
        // id.
        Run(game, "object_item_1060 UseItem|type t_code GIFT7|Player Object_Redeem");
        Assert.Equal("Borsieri", Game.Text("family_24/t_description"));
        Assert.Equal("{\"player_id\":7,\"code\":\"GIFT7\"}", Game.Sent("Object_Redeem"));
    }

    [Fact]
    public void Inventory_use_after_a_failed_request_sends_that_use_alone()
    {
        // With the endpoint's file gone the first use fails; the second request carries only its
        // own use, quantity 1, not the two added up.
        using var game = Run(new Game(change: d => File.Delete(Path.Combine(d, "UseList_Move_Stock.json"))), "Player Show_Inventory 0|object_item_1050 UseItem|object_item_1050 UseItem");
        Assert.Equal("{\"listStock\":[{\"city_id\":0,\"store_id\":0,\"object_id\":1050,\"player_id\":7,\"qta\":1,\"buy_price\":0,\"sell_price\":0}]}", Game.Sent("UseList_Move_Stock"));
    }

    [Fact]
    public void Auction_house_lists_by_industry_and_refreshes()
    {
        // Category 59 lists two farms, and row 502 shows its city.
        using var game = Run(new Game(), "Player Show_Auction|Player ShowTypeAuction 59");
        Assert.Equal("2", Game.Text("p_farm/t_n_farm"));
        Assert.Equal("Rocca Alta", Game.Text("object_item_502/t_city"));
        // The count before waiting; a further GetList_Auction during the wait shows the list
        // refreshes on its own.
        int asked = Asked("GetList_Auction");
        game.Run("wait 11");
        Assert.True(Asked("GetList_Auction") > asked);
    }

    [Fact]
    public void Ransom_free_a_noble()
    {
        // The battle won at 5 s (its 4 points) is let in first, so the total does not hang on the machine's speed.
        using var game = Run(new Game(), "wait 6|Player Open_Ransom|Ransom_1 Confirm_Free|Player Confirm_yes_free_ransom");
        Assert.Equal("{\"id\":1,\"player_id\":7}", Game.Sent("FreeRansom"));
        Assert.False(Game.Obj("p_confirm_ransom").activeSelf);
        Assert.Equal("Reputation: 328", Game.Text("load_interface/t_point"));
    }

    [Fact]
    public void Owner_profile_medals_and_age_panel()
    {
        // Clicking city 104 and then its profile button asks for the medals of player 21.
        using var game = Run(new Game(), "obj_104 OnClick|click btn_profile");
        Assert.Equal("{\"player_id\":21}", Game.Sent("Get_IstanceMedal"));
        Assert.Equal("Count Bernardo\nBorsieri", Game.Text("t_profile_player_name"));
        // Each medal becomes one child of the group.
        Assert.Equal(2, Game.Obj("grp_medal_profile").transform.childCount);
        Run(game, "Player close_profile|Player open_age_panel");
        Assert.Equal("I 2", Game.Text("meda_3gen/t_age"));
    }

    [Fact]
    public void Fortress_donation()
    {
        // Without level data the donation counts stay empty; the using covers one statement, so
        // this game is disposed before the next starts.
        using (Run(new Game(change: d => File.Delete(Path.Combine(d, "Get_FortressLevel.json"))), "fortress_112 OnClick|click b_upgrade_fortress"))
            Assert.Equal("", Game.Text("fo_960/t_number")); // the donations wait for the levels
        using var game = Run(new Game(), "fortress_112 OnClick|click b_upgrade_fortress");
        // Object 960 shows 12 (20), and 961 can't be chosen.
        Assert.Equal("12 (20)", Game.Text("fo_960/t_number"));
        Assert.False(Game.Get<LevelObject>("fo_961").b_select.interactable);
        Run(game, "Player show_fortressdonation_resource 960|slide s_qta 5|Player valueUpdate");
        // After the slider reads 5, valueUpdate shows 5 of the 25 in stock.
        Assert.Equal("5/25", Game.Text("t_stock_resoruce"));
        Run(game, "Player send_resource|Player send_resource_ok");
        // The confirmation sends object, player and amount, then hides the resource group.
        Assert.Equal("{\"object_id\":960,\"player_id\":7,\"qta\":5}", Game.Sent("Put_FortressDonations"));
        Assert.False(Game.Obj("grp_resource").activeSelf);
    }

    [Fact]
    public void Family_wizard_for_a_player_without_family()
    {
        string data = null;
        // Reads the current server file each call, so edits build on each other; the callback sets
        // data before calling it.
        string PlayerInGame(string from, string to) => File.ReadAllText(Path.Combine(data, "Get_PlayerInGame.json")).Replace(from, to);
        using (var game = Run(new Game(change: d => { data = d; File.WriteAllText(Path.Combine(d, "Get_PlayerInGame.json"), PlayerInGame("\"family_id\":23", "\"family_id\":0")); }),
            "emblem_e07 Select|family_24 Select"))
        {
            // With no family the wizard runs and the map file is never asked for.
            Assert.Null(Game.Sent("InMapElement_2"));
            // Saving stays disabled until a name is typed.
            Assert.False(Game.Get<Button>("btn_save_ui").interactable);
            game.Run("type i_field_name Ginevra");
            Assert.True(Game.Get<Button>("btn_save_ui").interactable);
            // the server saves the new family and its home city
            File.WriteAllText(Path.Combine(data, "Get_PlayerInGame.json"), PlayerInGame("\"family_id\":0", "\"family_id\":24")
                .Replace("\"city_id\":101,\"city_name\":\"Valdoro\",\"city_x\":2", "\"city_id\":105,\"city_name\":\"San Vito\",\"city_x\":8"));
            game.Run("Family SaveFamily");
            // The save request carries family and city from the updated server file, plus the
            // chosen emblem and typed name.
            Assert.Contains("\"family_id\":24,\"city_id\":105,\"player_emblem\":\"e07\",\"player_name\":\"Ginevra\"", Game.Sent("FamilySave"));
            // The saved login is rewritten with the new city and family.
            Assert.Contains("\"city_id\":105,\"city_name\":\"San Vito\",\"city_x\":8,\"city_y\":2,\"family_id\":24", Game.SavedFile("savedData.p4"));
            // The map built at the start keeps city 101's label.
            Assert.Equal("Valdoro", Game.Text("obj_101/t_nome"));
        }
        // From item 1060 in a running game: the map built at the start stays.
        using var running = Run(new Game(), "Player Show_Inventory 0|Player Show_Inventory_store|object_item_1060 UseItem|emblem_e07 Select|family_24 Select|type i_field_name Ginevra|Family SaveFamily");
        Assert.NotNull(Game.Sent("FamilySave"));
        // Exactly one map request: the start's.
        Assert.Equal(1, Asked("InMapElement_2"));
    }

    [Fact]
    public void Rows_without_their_panel_show_under_their_container()
    {
        // Battle start ten minutes earlier, formatted sortably.
        var start = System.DateTime.Now.AddMinutes(-10).ToString("s");
        using var game = Run(new Game(), "Ability_Controller Init {\"ability_id\":3,\"level\":2,\"l1\":5,\"t1\":\"0\"}|Balance_Controller Init {\"code\":\"TOTAL\",\"money\":-2400}"
            + "|Acquired_Proprerty_Controller Init {\"city_id\":104,\"object_id\":59,\"state\":1,\"value\":12}|ArmedForce_Controller Init {\"profession_id\":14,\"code\":\"A\",\"qta\":300,\"qta_in_use\":40}"
            + "|Route_Controller Init {\"object_id\":105,\"player_property\":\"\",\"player_reputation\":\"\"} Friendly #009900 1"
            + "|Step_Controller Init {\"id\":5,\"object_id_end\":104,\"travel_total\":5400,\"family_emblem\":\"\"} 1|step_5 half_price {\"description_end\":\"Rocca\",\"travel_total\":5400} 1"
            + "|meaple_controller Init_Battle {\"battle_uid\":\"b1\",\"date_start\":\"" + start + "\",\"movimentList\":{\"Moviment_Step\":[{\"object_id_end\":103,\"travel_total\":3600}]}}"
            + "|Force_Attack_Controller Init {\"x\":5,\"y\":4} 884");
        // Map position before the click, to prove b_proprerty moves the map.
        var map = Game.Obj("map").transform.localPosition;
        game.Run("click b_proprerty");
        Assert.NotEqual(map, Game.Obj("map").transform.localPosition);
        // l1 5 shows as 5% and value 12 as 12%, both rows under the details container.
        Assert.Equal(("p_contents_details", "5%", "p_contents_details", "12%"), (Parent("ability_3"), Game.Text("ability_3/t_t1"), Parent("commercial_104_59"), Game.Text("commercial_104_59/t_sign")));
        // 300 troops with 40 in use leave 260; the -2400 total shows 10 in gold under outgoings.
        Assert.Equal(("p_balance_uscite", "10", "p_content_armedforce", "260"), (Parent("balance_TOTAL"), Game.Text("balance_TOTAL/t_gold"), Parent("armed_14"), Game.Text("armed_14/t_available")));
        // The route row has no fixed name, so it is found by component; Single fails if there are
        // more.
        var route = Engine.SceneObjects.Select(g => g.GetComponent<Route_Controller>()).Single(r => r != null);
        Assert.Equal(("p_openroad", "Friendly"), (route.transform.parent.name, route.t_reputation.text));
        // half_price halves travel_total: 5400 s / 2 = 2700 s, shown as 00:45:00.
        Assert.Equal(("s_route", "Rocca\n00:45:00"), (Parent("step_5"), Game.Text("step_5/t_name")));
        // The battle's meeple sits under city 101 and shows target 103's name.
        Assert.Equal(("obj_101", "Pietrabianca"), (Parent("meaple_b1"), Game.Text("mimage_b1/name")));
        var attack = Engine.SceneObjects.Single(g => g.GetComponent<Force_Attack_Controller>() != null);
        // Stop removes the attack object from the scene.
        game.Run(attack.name + " Stop");
        Assert.DoesNotContain(attack, Engine.SceneObjects);
    }

    [Theory]
    [InlineData(501, 2400, "10 0 0")] // nobody bid yet: the starting price
    [InlineData(502, 3150, "13 2 6")] // else the last bid + 5%
    public void Auction_next_bid(int activity, int bid, string shown)
    {
        using var game = Run(new Game(), "Player Show_Auction|Player ShowTypeAuction 59");
        string row = $"object_item_{activity}/";
        // 3150 = 13×240 + 2×12 + 6 and 2400 = 10×240, split into gold, silver and bronze.
        Assert.Equal(shown, Game.Text(row + "t_oro_bid") + " " + Game.Text(row + "t_argento_bid") + " " + Game.Text(row + "t_bronzo_bid"));
        game.Run(row.TrimEnd('/') + " PutBid");
        Assert.Equal($"{{\"activity_id\":{activity},\"player_id\":7,\"bid\":{bid}}}", Game.Sent("PutBid_Auction"));
    }

    [Fact]
    public void Profile_with_an_empty_medal_list_says_so()
    {
        // An empty medal list shows the nomedals note and adds no rows.
        using var game = Run(new Game(change: d => File.WriteAllText(Path.Combine(d, "Get_IstanceMedal.json"),
            "{\"player_emblem\":\"e12.png\",\"medal\":[]}")), "Player to_player_profile 21");
        Assert.True(Game.Obj("nomedals").activeSelf);
        Assert.Equal(0, Game.Obj("grp_medal_profile").transform.childCount);
    }

    [Theory]
    [InlineData("FreeRansom", "Player Open_Ransom|Ransom_1 Confirm_Free|Player Confirm_yes_free_ransom", "p_confirm_ransom")]
    [InlineData("Put_FortressDonations", "fortress_112 OnClick|click b_upgrade_fortress|Player show_fortressdonation_resource 960|slide s_qta 5|Player send_resource_ok", "grp_resource")]
    [InlineData("Ins_PMessages", "Player Show_Messages|Player show_message_body|type f_message_text Hi|Player send_message", "p_message_body")]
    [InlineData("FamilySave", "Player Show_Inventory 0|Player Show_Inventory_store|object_item_1060 UseItem|emblem_e07 Select|family_24 Select|type i_field_name Ginevra|Family SaveFamily", "p_fase1")]
    public void A_failed_request_leaves_the_panel_open(string endpoint, string commands, string panel)
    {
        // The deleted file fails the request, yet it is sent and the panel stays open.
        using var game = Run(new Game(change: d => File.Delete(Path.Combine(d, endpoint + ".json"))), commands);
        Assert.NotNull(Game.Sent(endpoint));
        Assert.True(Game.Obj(panel).activeSelf);
    }
}
