/*
 * Drives the game through text commands and checks the map, panels, background polling and a few
 * helpers. Most tests build a fresh Game, which recopies the server's data files, rewrites the
 * save folder and runs frames until the start settles. Commands then run until no request is under
 * way. Other tests call helpers or build objects directly, and those that touch the scene reset
 * the engine themselves, since no Game disposes for them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class MapAndBackgroundTests
{
    [Fact]
    public void Quit_clears_the_saved_login_and_a_restart_finds_nobody()
    {
        // The block closes before the save file is read, because the next Game constructor deletes
        // and rewrites the save folder; the login left by quitting must be taken out first.
        using (var game = new Game())
        {
            // disconnect only opens the confirmation, worded from the language key quit_destroy;
            // noquit hides it again without quitting.
            game.Run("GameController disconnect");
            Assert.Equal(DIC.Instance.LMan.getString("quit_destroy"), Game.Text("t_cq_text"));
            game.Run("GameController noquit");
            Assert.False(Game.Obj("p_confirm_quit").activeSelf);
            // Run returns the same game, so commands chain. After quit the panel is still active
            // and the engine holds the quit request.
            game.Run("GameController disconnect").Run("GameController quit");
            Assert.True(Game.Obj("p_confirm_quit").activeSelf && Engine.QuitRequested);
        }
        var saved = Game.SavedFile("savedData.p4");
        // Quitting zeroes the player id in the saved login but keeps the city fields that follow
        // it.
        Assert.Contains("\"player_id\":0,\"city_id\":101", saved);
        // Received is cleared by the constructor, so only this start's requests count: a zero
        // player id leads to no Get_PlayerInGame at all.
        using var again = new Game(login: saved);
        Assert.Null(Game.Sent("Get_PlayerInGame"));
    }

    [Fact]
    public void Music_button_stops_and_plays_the_loop()
    {
        using var game = new Game();
        var gc = Game.Get<GameController>("GameController");
        // Two presses bring the music back to the state the start left, and the loop plays after
        // them; a third press stops it and swaps the button sprite.
        game.Run("GameController change_music").Run("GameController change_music");
        Assert.True(gc.loop.isPlaying);
        Assert.Equal("button/music_on", gc.b_music.sprite.name);
        game.Run("GameController change_music");
        Assert.False(gc.loop.isPlaying);
        Assert.Equal("button/music_off", gc.b_music.sprite.name);
    }

    [Fact]
    public void Loader_shows_its_text_and_hides()
    {
        using var game = new Game();
        var gc = Game.Get<GameController>("GameController");
        // The words after ShowLoader become the loader's text.
        game.Run("GameController ShowLoader Loading cities");
        Assert.True(gc.p_loader.activeSelf && gc.a_loader.isPlaying);
        Assert.Equal("Loading cities", Game.Text("t_loader"));
        game.Run("GameController HiddenLoader");
        Assert.False(gc.p_loader.activeSelf || gc.a_loader.isPlaying);
    }

    [Fact]
    public void Events_get_numbered_markers_on_their_map_cell()
    {
        using var game = new Game();
        // Each marker is placed under the map object and named after its last argument; the
        // numbered marker shows that number as text.
        game.Run("GameController ShowEvent 3 4 1").Run("GameController ShowEvent 1 1 2");
        var e = Game.Get<Event_Control>("event_1");
        Assert.Equal("map", e.transform.parent.name);
        Assert.Equal(60.15, e.transform.localPosition.x, 3);
        Assert.Equal(-118.65, e.transform.localPosition.y, 3);
        Assert.Equal("image/event_1", e.i_event.sprite.name);
        Assert.Equal("2", Game.Text("event_2/t_event"));
    }

    [Fact]
    public void Zoom_buttons_stop_at_the_largest_scale()
    {
        using var game = new Game();
        var zoom = Game.Get<ZoomClass>("ZoomClass");
        // Two steps of 0.25 reach the largest scale and disable zoom-in; one step back enables
        // both buttons again.
        game.Run("ZoomClass Zoom 0.25").Run("ZoomClass Zoom 0.25");
        Assert.False(zoom.b_max.interactable);
        game.Run("ZoomClass Zoom -0.25");
        Assert.True(zoom.b_max.interactable && zoom.b_min.interactable);
    }

    [Fact]
    public void Background_updates_show_messages_battles_tips_movements_and_refresh_the_world()
    {
        // data keeps the copied data folder so the server's map file can be edited later in the
        // test.
        string data = null, uid = "9b2f-0001", old = "9b2f-0002";
        using var game = new Game(change: d =>
        {
            data = d;
            // Written in the change callback, after the save folder is recreated and before the
            // scene is built, so the start reads both movements: one begun now and one with a
            // long-past start.
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("SAVE_DIR"), "moviments.p4"), "{\"_singlemoviment\":[{\"uid\":\"" + uid + "\",\"type\":\"Mission\",\"date_start\":\"" + DateTime.Now.ToString("s") +
                "\",\"_moviment\":[{\"target_id\":103,\"time\":60}]},{\"uid\":\"" + old + "\",\"type\":\"Battle\",\"date_start\":\"2025-01-01T00:00:00\",\"_moviment\":[{\"target_id\":105,\"time\":60}]}]}");
        });
        // The current movement gets a row named by its uid showing its target's name, while the
        // old one is dropped from the saved file.
        Assert.Equal("Pietrabianca", Game.Text(uid + "/name"));
        Assert.DoesNotContain(old, Game.SavedFile("moviments.p4"));
        // Advancing time lets the background polls fire.
        game.Run("wait 12");
        Assert.False(Game.Obj("ui_family").activeSelf);
        game.Run("Player Show_Inventory 0").Run("Player Close"); // the unread-messages badge stays
        Assert.True(Game.Obj("UI_messages_panel").activeSelf);
        Assert.Equal("1", Game.Text("t_number_messages"));
        Assert.Equal("Rocca Alta", Game.Text("gen_7c1e0d4a-0001-4b7e-9a10-000000000001/t_city"));
        Assert.Equal(DIC.Instance.LMan.getString("show_mission_tips"), Game.Text("t_text_tips"));
        Assert.NotNull(load_interface.DefenceConfigValue);
        Assert.Contains("San Vito", Game.Text("t_conquest"));
        game.Run("Robot Result_Next");
        Assert.Contains("Acquaviva", Game.Text("t_conquest"));
        game.Run("Robot Result_Close");
        Assert.False(Game.Obj("p_battle_result").activeSelf);
        var map = Path.Combine(data, "InMapElement_2.json");
        // Changing the server's copy shows only after the next world refresh.
        File.WriteAllText(map, File.ReadAllText(map).Replace("\"population\":26000", "\"population\":27000"));
        // Waiting 170 s lets the map be fetched again; the population is shown with a dot between
        // thousands, 27000 as 27.000.
        game.Run("wait 170");
        Assert.EndsWith(" 27.000", Game.Text("obj_104/t_population"));
        Assert.Contains("San Vito", Game.Text("t_conquest")); // the next poll's results start from the first one
    }

    [Fact]
    public void Tips_wait_while_no_quest_or_small_city_is_free()
    {
        // Each quest ends 30 minutes ahead, so none is free during the test.
        var quest = "{\"city_id\":110,\"type_id\":1,\"accepted\":1,\"state\":1,\"end_start\":\"" + DateTime.Now.AddMinutes(30).ToString("o") + "\"}";
        using var game = new Game(change: d =>
        {
            var map = Path.Combine(d, "InMapElement_2.json");
            File.WriteAllText(map, File.ReadAllText(map).Replace("\"timetoretake\":0", "\"timetoretake\":60")); // no city free to attack
            File.WriteAllText(Path.Combine(Environment.GetEnvironmentVariable("SAVE_DIR"), "missionData.p4"), "{\"City\":[" + string.Join(",", Enumerable.Repeat(quest, 40)) + "]}"); // every quest accepted
        });
        game.Run("wait 27"); // past the first quest tip (11 s) and the first battle tip (26 s)
        // With every quest taken and no city open to attack, neither tip appears.
        Assert.False(Game.Obj("ui_tips").activeSelf);
    }

    [Fact]
    public void Tutorial_shows_one_section_at_a_time()
    {
        using var game = new Game();
        var tutorial = Game.Get<Tutorial>("Tutorial");
        // Opening a second section hides the first and points the scroll view at the new one.
        game.Run("Tutorial open").Run("Tutorial show content_mappa").Run("Tutorial show content_famiglia");
        Assert.False(Game.Obj("content_mappa").activeSelf);
        Assert.Same(Game.Obj("content_famiglia").transform, tutorial.scrollview.content);
        Assert.Equal(DIC.Instance.LMan.getString("tutorial_title_family"), Game.Text("content_famiglia/title_family"));
        game.Run("Tutorial close");
        Assert.False(tutorial.p_tutorial.activeSelf);
    }

    [Fact]
    public void Samples_raise_the_level_and_save_the_marked_fields()
    {
        // Reading Game.Server runs the harness's static constructor, which starts the server and
        // sets SAVE_DIR; no Game is built here to do it.
        _ = Game.Server;
        // Only the Game constructor creates the save folder, so it is made here by hand.
        Directory.CreateDirectory(Environment.GetEnvironmentVariable("SAVE_DIR"));
        // Reset before and after, because no Game's Dispose runs for this test.
        Engine.Reset();
        MainScene.BuildSamples();
        Start.Idle();
        // Waiting lets the samples' timed steps run before their files are checked.
        Start.Command("wait 11");
        Assert.Contains("\"level\":6", Game.SavedFile("file_01"));
        Assert.Contains("\"_score\": 120", Game.SavedFile("GameData.GameData.json"));
        Assert.Contains("Steive", Game.SavedFile("UserInfo.UserInfo.json"));
        Engine.Reset();
    }

    [Theory]
    [InlineData(11, 0, 0, 11)]
    [InlineData(239, 0, 19, 11)]
    [InlineData(250, 1, 0, 10)]
    [InlineData(-262, -1, -1, -10)]
    public void MoneyConverter_splits_into_gold_silver_bronze(int money, int gold, int silver, int bronze)
    {
        // The cases expect 12 bronze to a silver and 20 silver to a gold: 239 = 19×12 + 11, 250 =
        // 240 + 10, and a negative sum splits with every part negative, -262 = -240 - 12 - 10.
        var pm = MoneyConverter.conversion(money);
        Assert.Equal((gold, silver, bronze), (pm.gold, pm.silver, pm.bronze));
    }

    [Fact]
    public void Right_keeps_the_last_characters_and_throws_when_too_short()
    {
        // The last four characters are kept; a string shorter than the count throws.
        Assert.Equal("0007", GameController.Right("00007", 4));
        Assert.Throws<ArgumentOutOfRangeException>(() => GameController.Right("7", 4));
    }

    [Fact]
    public void GetMapPosition_turns_a_cell_into_map_coordinates_rows_downward()
    {
        // The object is made outside a Game, so the engine is reset at the end to drop it; the
        // second argument returns as z.
        var p = new GameObject("MapUtils", typeof(MapUtils)).GetComponent<MapUtils>().GetMapPosition(new Vector3(1.5f, 1.5f, 0), 5);
        Assert.Equal((15f, -18.9f, 5f), (p.x, p.y, p.z));
        Engine.Reset();
    }

    [Fact]
    public void ZoomClass_clamps_below_the_smallest_scale()
    {
        using var game = new Game();
        var zoom = Game.Get<ZoomClass>("ZoomClass");
        // A step of -2 overshoots the smallest scale, so zoom-out is disabled there; one 0.25 step
        // enables both buttons again.
        game.Run("ZoomClass Zoom -2");
        Assert.False(zoom.b_min.interactable);
        game.Run("ZoomClass Zoom 0.25");
        Assert.True(zoom.b_min.interactable && zoom.b_max.interactable);
    }
}
