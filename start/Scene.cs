// The start: Unity's part of the game (the scene files are not here). Builds the main scene as its
// scene file would: the controllers, the objects the code finds by name, the IO components and the
// prefabs; the engine stand-in wires every other field. The game then starts itself in load_interface.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using simple;

public static class MainScene
{
    static readonly Type[] Controllers = { typeof(GameController), typeof(InfoPanelController), typeof(Player), typeof(Robot), typeof(Missions), typeof(Battle), typeof(Family), typeof(cityController), typeof(Tutorial), typeof(MapUtils), typeof(DIC), typeof(load_interface), typeof(ChatSocketIO) };

    // Each prefab field and the component its instantiator asks for.
    static readonly Dictionary<string, Type> Prefabs = new Dictionary<string, Type> {
        ["msg_prefab"] = typeof(msg_controller), ["family_prefab"] = typeof(Family_Controller), ["emblem_prefab"] = typeof(Emblem_Controller),
        ["eventPrefab"] = typeof(Event_Control), ["Investiment_Prefab"] = typeof(Investment_Controller), ["attackPrefab"] = typeof(Force_Attack_Controller),
        ["mission_prefab"] = typeof(Mission_Controller), ["route_prefab"] = typeof(Route_Controller), ["inventory_item_prefab"] = typeof(Inventory_Item_Controller),
        ["auction_prefab"] = typeof(Auction_Item_Controller), ["message_prefab"] = typeof(Message_Controller), ["acquired_prefab"] = typeof(Acquired_Proprerty_Controller),
        ["ransom_prefab"] = typeof(Ransom_Controller), ["medals_prefab"] = typeof(medals_controller), ["meaple_prefab"] = typeof(meaple_controller),
        ["moviment_prefab"] = typeof(Moviment_controller), ["point_prefab"] = typeof(RectTransform), ["battle_list_prefab"] = typeof(Battle_Controller_General),
        ["store_prefab"] = typeof(Store_Controller), ["store_item_prefab"] = typeof(Store_Item_Controller),
    };

    // Containers and labels that the code finds by name and that are no field of a controller.
    static readonly string[] Named = { "p_background_liststore", "p_background_messages", "p_list", "p_list_ransom", "p_list_investment", "p_missions_content",
        "p_contents_details", "p_content_armedforce", "p_balance_entrate", "p_balance_uscite", "p_emblem_family", "p_openroad", "s_route", "grp_medal_profile" };
    static readonly string[] NamedTexts = { "t_description_industry", "t_investiment", "t_earn", "t_sum", "t_personal", "t_family", "t_base" };
    static readonly string[] Industries = { "59", "874", "875", "876", "877", "878", "1200", "1201" };
    public const int CityButtons = 12;

    static Dictionary<string, object> shared;
    // Rows whose panel is not in the game, by class: the start's command "<class> <Method> <JSON>" makes one from this prefab.
    public static readonly Dictionary<string, GameObject> Rows = new Dictionary<string, GameObject>();

    static GameObject Make(string name, Transform parent, params Type[] components)
    {
        var g = new GameObject(name, components);
        if (parent != null) g.transform.SetParent(parent);
        return g;
    }

    public static void Build()
    {
        shared = new Dictionary<string, object>();
        var controllers = Controllers.Select(t => Make(t.Name, null, t)).ToList();
        var components = controllers.Select((g, i) => g.GetComponent(Controllers[i])).Append(controllers[1].AddComponent<Fortess_controller>()).ToList();
        foreach (var io in new[] { "savedData.p4", "missionData.p4", "moviments.p4", "battleData.p4" }) Make(io, null, typeof(IOComponent));

        var ui = Make("ui", null).transform;
        var s_map = Make("s_map", Make("ui_map", ui).transform, typeof(ScrollRect));
        var map = Make("map", s_map.transform);
        s_map.GetComponent<ScrollRect>().content = map.GetComponent<RectTransform>();
        for (int i = 1; i <= CityButtons; i++) Make("obj_" + GameController.Right("0000" + i, 4), map.transform, typeof(CityMap_Controller), typeof(Button));
        shared["s_map"] = s_map; shared["map"] = map;

        foreach (var n in Named) shared[n] = Make(n, ui);
        foreach (var n in NamedTexts) Make(n, ui, typeof(Text));
        Make("i_personal", ui, typeof(Image)); Make("i_family", ui, typeof(Image));
        shared["p_background_details"] = Make("p_background_details", ui);
        shared["p_background_auction"] = Make("p_background_auction", ui);
        var grp_city = Make("grp_city", ui);
        var grp_farm = Make("grp_farm", Make("p_farm", grp_city.transform).transform);
        foreach (var id in Industries) Make("t_" + id, Make("i_" + id, grp_farm.transform, typeof(Image)).transform, typeof(Text));
        shared["grp_city"] = grp_city; shared["grp_fortress"] = Make("grp_fortress", controllers[1].transform);
        foreach (var n in new[] { "farm", "forge", "tailors", "carpentry", "taverns", "ceramics", "alchemist", "armory" })
        {   // the auction house's industry buttons: label, selection mark, count badge
            var b = Make("b_" + n, controllers[2].transform, typeof(Button), typeof(Image));
            Make("t_" + n, b.transform, typeof(Text)); Make("p_selected", b.transform, typeof(Image));
            Make("t_n_" + n, Make("p_" + n, b.transform, typeof(Image)).transform, typeof(Text));
            shared["b_" + n] = b;
        }

        var battle = controllers[5].GetComponent<Battle>();
        foreach (var p in new[] { 14, 15, 16, 22, 23, 24, 25, 27 })
            typeof(Battle).GetField("p" + p).SetValue(battle, Make("npc_" + p, battle.transform, typeof(Battle_Controller)).GetComponent<Battle_Controller>());
        // The battle and city store panels are the objects their scripts sit on; the scene keeps them hidden until code shows them.
        shared["p_battle"] = controllers[5]; shared["p_city"] = controllers[7];
        controllers[5].SetActive(false); controllers[7].SetActive(false);
        controllers[0].GetComponent<GameController>().infoPanelController = controllers[1].GetComponent<InfoPanelController>();
        // Panels the scene keeps hidden until code shows them.
        foreach (var (c, f) in new[] { (0, "p_confirm_quit"), (0, "p_loader"), (3, "p_battle_result"), (3, "ui_tips"), (4, "p_reward"), (5, "p_confirm"),
            (1, "p_investment"), (1, "p_confirm_plan"), (1, "ui_confirm_delete_investment"), (1, "p_sabotage"), (1, "p_confirm_base"), (1, "ui_spionage"), (1, "ui_confirm_change_base"),
            (6, "ui_family"), (2, "p_message"), (2, "p_message_body"), (2, "p_message_body_read"), (2, "p_message_spy_army"), (2, "p_message_spy_commercial"), (2, "p_confirm_ransom"), (2, "grp_resource"), (2, "p_confirm_resource"), (3, "UI_messages_panel") })
        {
            var g = Make(f, controllers[c].transform);
            components[c].GetType().GetField(f).SetValue(components[c], g);
            g.SetActive(false);
        }
        var player = (Player)components[2];
        player.p_message_details = Make("p_message_details", player.p_message.transform); // the message list's part of the message panel
        // The map's zoom buttons; the tutorial's sections (hidden) with their texts, in its scroll view.
        var zoom = Make("ZoomClass", s_map.transform.parent, typeof(ZoomClass)).GetComponent<ZoomClass>();
        zoom.minScale = 0.5f; zoom.maxScale = 1.5f; zoom.map = map.AddComponent<Image>();
        var tutorial = (Tutorial)components[8];
        tutorial.p_tutorial = Make("p_tutorial", tutorial.transform);
        tutorial.scrollview = Make("scrollview", tutorial.p_tutorial.transform, typeof(ScrollRect)).GetComponent<ScrollRect>();
        foreach (var (n, f) in new[] { ("mappa", "maps"), ("famiglia", "family"), ("economia", "economy"), ("proprietà", "propriety"), ("battaglie", "war"), ("defence", "defence"), ("rank", "classified") })
        {
            var s = Make("content_" + n, tutorial.scrollview.transform);
            foreach (var t in new[] { "title_" + f, "t_" + f }) typeof(Tutorial).GetField(t).SetValue(tutorial, Make(t, s.transform, typeof(Text)).GetComponent<Text>());
            s.SetActive(false);
            tutorial.old_content ??= (RectTransform)s.transform;
        }
        // The city description and photo panels stay on screen when the city panel hides itself: outside it, hidden, with their parts.
        foreach (var (panel, parts) in new[] { ("p_info", "t_name t_description t_info_link p_image_1 i_photo_1 p_image_2 i_photo_2 b_www i_image_1 i_image_2 b_close_info"), ("ui_show_image", "i_igame_max") })
        {
            var p = Make(panel, ui);
            typeof(InfoPanelController).GetField(panel).SetValue(components[1], p);
            foreach (var n in parts.Split(' '))
            {
                var f = typeof(InfoPanelController).GetField(n); var g = Make(n, p.transform);
                f.SetValue(components[1], f.FieldType == typeof(GameObject) ? g : g.AddComponent(f.FieldType));
            }
            p.SetActive(false);
        }

        foreach (var c in components)
            foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
            {
                if (f.GetValue(c) != null) continue;
                if (Prefabs.TryGetValue(f.Name, out var t))
                {
                    var prefab = Engine.Prefab(f.Name);
                    if (t != typeof(RectTransform)) prefab.AddComponent(t);
                    f.SetValue(c, prefab);
                }
                else if (shared.TryGetValue(f.Name, out var o))
                    f.SetValue(c, f.FieldType == typeof(GameObject) ? o : ((GameObject)o).GetComponent(f.FieldType) ?? ((GameObject)o).AddComponent(f.FieldType));
            }
        foreach (var f in typeof(Player).GetFields().Where(f => f.FieldType == typeof(LevelObject)))
        {   // the fortress panel's resource rows fo_<object id>
            var row = Make(f.Name, controllers[2].transform, typeof(LevelObject)).GetComponent<LevelObject>();
            row.object_id = int.Parse(f.Name.Substring(3));
            f.SetValue(controllers[2].GetComponent<Player>(), row);
        }
        var auction = controllers[2].GetComponent<Player>().auction_prefab;
        auction.GetComponent<Auction_Item_Controller>().b_sfondo = Make("b_sfondo", auction.transform, typeof(Image));
        var mission = components.OfType<Missions>().First().mission_prefab.GetComponent<Mission_Controller>();
        foreach (var n in new[] { "p_accepted", "panel_type02", "panel_type3" })
        {   // a quest row's parts hidden until Init shows them; its accept button disabled until a check passes
            var g = Make(n, mission.transform); g.SetActive(false); typeof(Mission_Controller).GetField(n).SetValue(mission, g);
        }
        mission.b_accept = Make("b_accept", mission.transform, typeof(Button), typeof(Image)).GetComponent<Button>();
        mission.b_accept.interactable = false;
        foreach (var t in new[] { typeof(Ability_Controller), typeof(Balance_Controller), typeof(ArmedForce_Controller), typeof(Step_Controller) })
            (Rows[t.Name] = Engine.Prefab(t.Name)).AddComponent(t);
        Rows[nameof(Acquired_Proprerty_Controller)] = player.acquired_prefab; Rows[nameof(Route_Controller)] = player.route_prefab;
        Rows[nameof(meaple_controller)] = ((Robot)components[3]).meaple_prefab; Rows[nameof(Force_Attack_Controller)] = ((InfoPanelController)components[1]).attackPrefab;
    }

    /// <summary>The save library's samples scene: its three sample scripts and the IO component file_01.</summary>
    public static void BuildSamples()
    {
        Make("file_01", null, typeof(IOComponent));
        foreach (var t in new[] { typeof(IOSample), typeof(GameData), typeof(UserInfo) }) Make(t.Name, null, t);
    }
}
