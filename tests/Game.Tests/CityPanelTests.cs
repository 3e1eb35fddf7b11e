/*
 * Scripts the city information panel through Game sessions: city details and the fortress view,
 * disaster repair, description and photo, investing and withdrawing, sabotage, spying, moving the
 * home base and garrison reinforcement. Tests vary the game by editing its data files or the login
 * text before start. They then check texts, button and object states, requests seen by Game.Sent
 * or GameServerHost.Received, and the saved game file.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CityPanelTests
{
    /// <summary>
    /// Looked up on every use, so it refers to the panel of the game that is currently running.
    /// </summary>
    static InfoPanelController Panel => Game.Get<InfoPanelController>("InfoPanelController");

    [Fact]
    public void City_panel_shows_owner_population_and_industries()
    {
        using var game = new Game();
        game.Run("obj_104 OnClick");
        Assert.Equal("Rocca Alta", Game.Text("InfoPanelController/l_name"));
        Assert.Contains("Bernardo", Game.Text("l_propertyplayer"));
        // Population is shown with a dot as thousands separator, followed by a percentage in
        // brackets.
        Assert.Contains("9.800 (2.5%)", Game.Text("InfoPanelController/t_info"));
        Assert.Equal("Farms: 2", Game.Text("i_59/t_59"));
        Assert.False(Game.Obj("i_875").activeSelf);
        // Clicking fortress 112 must swap the city group for the fortress group inside the same
        // panel.
        game.Run("fortress_112 OnClick");
        Assert.True(Game.Obj("grp_fortress").activeSelf);
        Assert.False(Game.Obj("grp_city").activeSelf);
        Assert.Equal("This is your family's fortress.", Game.Text("t_note"));
        game.Run("obj_104 OnClick"); // the icons hidden on the first opening are found again
        Assert.Equal("Farms: 2", Game.Text("i_59/t_59"));
    }

    [Theory]
    [InlineData("incendio", "3", 1, 720, "a_flame")] // 3 gold
    [InlineData("sommossa", "5", 2, 1200, "i_sommossa")]
    [InlineData("peste", "10", 3, 2400, "i_peste")]
    public void Repair_a_disaster_pays_its_price(string disaster, string gold, int type, int money, string icon)
    {
        // Turns every "incendio":1 in the map data into the case's disaster; the incendio row
        // replaces it with itself, leaving the data unchanged.
        using var game = new Game(change: d => File.WriteAllText(Path.Combine(d, "InMapElement_2.json"),
            File.ReadAllText(Path.Combine(d, "InMapElement_2.json")).Replace("\"incendio\":1", "\"" + disaster + "\":1")));
        // The gold shown before confirming and the money sent afterwards are both checked, and
        // then the disaster icon and the panel must be hidden.
        game.Run("obj_102 OnClick").Run("InfoPanelController Open_Confirm");
        Assert.Equal(gold, Game.Text("InfoPanelController/t_gold"));
        game.Run("InfoPanelController Ok_Confirm");
        Assert.Contains($"\"city_id\":102,\"type\":{type},\"money\":{money}", Game.Sent("City_ChangeEnvironment"));
        Assert.False(Game.Obj("obj_102").transform.Find(icon).gameObject.activeSelf);
        Assert.False(Game.Obj("InfoPanelController").activeSelf);
    }

    [Fact]
    public void City_description_and_photo()
    {
        using var game = new Game();
        // Opens the description, then clicks the first image to bring up the photo viewer.
        game.Run("obj_101 OnClick").Run("InfoPanelController show_info").Run("click i_image_1");
        Assert.True(Game.Obj("p_info").activeInHierarchy);
        Assert.StartsWith("A walled town", Game.Text("p_info/t_description"));
        Assert.NotNull(Panel.i_photo_1.sprite);
        Assert.True(Game.Obj("ui_show_image").activeInHierarchy);
    }

    [Fact]
    public void Invest_then_withdraw()
    {
        using var game = new Game();
        game.Run("obj_103 OnClick").Run("InfoPanelController InvestMent");
        // Plan 4 cannot be confirmed here, while plan 2 sends 4800 for city 103.
        Assert.False(Game.Get<Investment_Controller>("investment_4").b_confirm.interactable);
        game.Run("investment_2 Confirm_plan").Run("InfoPanelController Confirm_yes_plan");
        Assert.Contains("\"city_id\":103,\"money\":4800", Game.Sent("PutPlayerInvestmen_OnCity"));
        // Withdrawing sends city 103 and must close the deletion confirm.
        game.Run("InfoPanelController Retire_Investment").Run("InfoPanelController confirm_retire_investment");
        Assert.Contains("\"city_id\":103", Game.Sent("RetirePlayerInvestmen_OnCity"));
        Assert.False(Panel.ui_confirm_delete_investment.activeSelf);
    }

    [Fact]
    public void Sabotage_fire_then_army()
    {
        using var game = new Game();
        // Using item 881 in city 104 spends one from the player's stock and shows the fire icon on
        // that city.
        game.Run("obj_104 OnClick").Run("InfoPanelController open_sabotage").Run("InfoPanelController choose_sabotage 881");
        Assert.Contains("\"object_id\":881,\"player_id\":7,\"qta\":-1", Game.Sent("MoveList_Move_Stock"));
        Assert.True(Game.Get<CityMap_Controller>("obj_104").i_incendi.gameObject.activeSelf);
        // After item 884 is used in city 110 and the wait passes, an environment change of type 5
        // is sent, the city's owner becomes 0, and the saved sabotage count falls from the login's
        // 3 to 2.
        game.Run("obj_110 OnClick").Run("InfoPanelController open_sabotage").Run("InfoPanelController choose_sabotage 884").Run("wait 11");
        Assert.Contains("\"city_id\":110,\"type\":5", Game.Sent("City_ChangeEnvironment"));
        Assert.Contains("\"sabotagecount\":2", Game.SavedFile("savedData.p4"));
        Assert.Equal(0, Game.Get<CityMap_Controller>("obj_110").original_data.propertyplayer_id);
    }

    [Fact]
    public void Sabotage_armies_stay_locked_when_no_sabotage_is_left()
    {
        // Game's first argument is the login text. Setting sabotagecount to 0 there leaves only
        // the fire item 881 usable, while 884 and 885 stay locked.
        using var game = new Game(Game.Login.Replace("\"sabotagecount\":3", "\"sabotagecount\":0"));
        game.Run("obj_104 OnClick").Run("InfoPanelController open_sabotage");
        var panel = Game.Get<InfoPanelController>("InfoPanelController");
        Assert.True(panel.o881.interactable);
        Assert.False(panel.o884.interactable);
        Assert.False(panel.o885.interactable);
    }

    [Fact]
    public void Reinforce_garrison_sends_chosen_troops()
    {
        using var game = new Game();
        game.Run("obj_101 OnClick").Run("InfoPanelController Open_Confirm_Base").Run("slide p14/s_value 50").Run("InfoPanelController send_reinforcement");
        // an untouched row sends the amount already in the city
        Assert.Contains(GameServerHost.Received, r => r.Endpoint == "PutForce_Reinforcement" && r.Request.Contains("\"mode\":1,\"player_id\":7,\"city_id\":101,\"p14\":50") && r.Request.Contains("\"p16\":10,") && r.Request.Contains("\"o894\":2,"));
        Assert.Contains("Archers (<b>420</b>)", Game.Text("p14/t_description"));
    }

    [Fact]
    public void Spy_on_a_city()
    {
        using var game = new Game();
        // Spying with mode 2 in city 108 sends the action, charges 7200 with code SPION and closes
        // the spying panel.
        game.Run("obj_108 OnClick").Run("InfoPanelController open_spionage").Run("InfoPanelController choose_spionage 2");
        Assert.Contains("\"city_id\":108,\"mode\":2", Game.Sent("Player_Action"));
        Assert.Contains("\"money\":-7200,\"code\":\"SPION\"", Game.Sent("Update_PlayerMoney"));
        Assert.False(Panel.ui_spionage.activeSelf);
    }

    [Fact]
    public void Make_city_home_base()
    {
        using var game = new Game();
        // The new base's id, name and coordinates must be saved and shown, and the fortress panel
        // must then hide the change-home button.
        game.Run("obj_103 OnClick").Run("InfoPanelController open_confirm_change_base").Run("InfoPanelController ok_confirm_change_base");
        Assert.Contains("\"city_id\":103,\"city_name\":\"Pietrabianca\",\"city_x\":3,\"city_y\":4", Game.SavedFile("savedData.p4"));
        Assert.Equal("Pietrabianca", Game.Text("t_base"));
        game.Run("obj_101 OnClick").Run("fortress_112 OnClick");
        Assert.False(Panel.b_changehome.gameObject.activeSelf); // no "move home here" on the fortress
    }

    // Cost = sum of row costs (568 of the garrison's rows left as they are) / 240; reputation: personal 3 + cost/60, family 1 + cost/120.
    [Theory]
    [InlineData("p14:50", "4", "3", "1")]
    [InlineData("p14:400 p15:600 p22:300", "62", "4", "1")]
    [InlineData("p14:400 p23:250 p15:600 p24:250 p16:180 p25:120 p22:300 p27:80", "133", "5", "2")]
    public void Reinforcement_cost_and_earnings(string slides, string cost, string personal, string family)
    {
        // First row: (50 x 12 + 568) / 240 = 1168 / 240 gives 4, and reputation is 3 + 4 / 60 = 3
        // and 1 + 4 / 120 = 1 in whole numbers. Third row: 3 + 133 / 60 = 5 and 1 + 133 / 120 = 2.
        using var game = new Game();
        game.Run("obj_101 OnClick").Run("InfoPanelController Open_Confirm_Base");
        // Each "p14:50" becomes "slide p14/s_value 50".
        foreach (var s in slides.Split(' ')) game.Run("slide " + s.Replace(":", "/s_value "));
        Assert.Equal(cost, Game.Text("t_costmoneyreinforce"));
        Assert.Equal(personal, Game.Text("t_earnreputation_reinforce"));
        Assert.Equal(family, Game.Text("t_earnfamily_reinforce"));
        Assert.True(Panel.b_sendreinforce.interactable);
    }

    [Fact]
    public void Reinforcement_of_nothing_cannot_be_sent()
    {
        // An empty object as the PutForce_Reinforcement reply leaves nothing to send, so the cost
        // is 0 and the send button is off.
        using var game = new Game(change: d => File.WriteAllText(Path.Combine(d, "PutForce_Reinforcement.json"), "{}"));
        game.Run("obj_101 OnClick").Run("InfoPanelController Open_Confirm_Base");
        Assert.Equal("0", Game.Text("t_costmoneyreinforce"));
        Assert.False(Panel.b_sendreinforce.interactable);
    }

    // Plan of 4800 (reputation 2 family / 4 player), industry value 7: discount and multiplier by fortress level.
    [Theory]
    [InlineData(0, "Discount 0%, reputation x0", "20", "0")]
    [InlineData(1, "Discount 5%, reputation x1", "19", "14")]
    [InlineData(5, "Discount 65%, reputation x8", "7", "112")]
    public void Investment_discount_by_fortress_level(int level, string note, string money, string family)
    {
        // Sets the player's fortress_level, which is 2 in the data, to the case's level.
        using var game = new Game(change: d => File.WriteAllText(Path.Combine(d, "Get_PlayerInGame.json"),
            File.ReadAllText(Path.Combine(d, "Get_PlayerInGame.json")).Replace("\"fortress_level\":2", "\"fortress_level\":" + level)));
        game.Run("obj_103 OnClick").Run("InfoPanelController InvestMent");
        // Family reputation is 2 x 7 x the multiplier, giving 0, 14 and 112 for x0, x1 and x8.
        Assert.EndsWith(note, Game.Text("t_note1"));
        Assert.Equal(money, Game.Text("investment_2/t_money"));
        Assert.Equal(family, Game.Text("investment_2/t_reputation_family"));
    }
}
