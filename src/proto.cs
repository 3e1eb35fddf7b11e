using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using BestHTTP;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;
using simple;


/// <summary>
/// Request body asking for a city's information in a given language.
/// </summary>
public class Get_Info
{
    public int city_id;
    public int language_id;
}

/// <summary>
/// City information returned by the server; doned is a status flag.
/// </summary>
public class InfoObject
{
    public string description;
    public string photo1;
    public string photo2;
    public string photo3;
    public string link1;
    public int doned;
}


// ---- Map / city
/// <summary>One map city or fortress (point 30 = fortress).</summary>
[Serializable]
public class InMapObject
{
    public int object_id, point;
    public string image, description;
    public int inquest, x, y, population, population_old, timetoretake;
    public int propertyplayer_id;
    public string propertyplayer_name, propertyplayer_simbol;
    public int propertyplayer_family_id;
    public string propertyplayer_family_name, propertyplayer_family_emblem;
    public int sommossa, incendio, peste, family_id;
    public string family_emblem;
    public int family_fortress_level;
}

/// <summary>Reply of /InMapElement_2.</summary>
[Serializable]
public class InMap { public List<InMapObject> ObjectInMap; }

/// <summary>Request of /InMapElement_2.</summary>
public class GetInMapObject { public int istance_id; }

/// <summary>Request of /GetInDataMap.</summary>
public class DataRowState { public int x, y, player_id; }

/// <summary>Reply of /GetInDataMap.</summary>
[Serializable]
public class GetDataRowState
{
    public int timetoretake, population;
    public decimal percentage;
    public int propertyfamily_id;
}

// ---- Inventory & stock
/// <summary>Request of /Get_Inventory.</summary>
public class Get_ListItem { public int player_id, language_id; }

/// <summary>Reply of /Get_Inventory.</summary>
[Serializable]
public class List_Item_Stock { public List<Item_Stock> List_Item; }

/// <summary>One inventory item.</summary>
[Serializable]
public class Item_Stock
{
    public int object_id, object_type_id, qta, can_inventory;
    public string image;
}

/// <summary>One stock movement (negative qta = sale/use).</summary>
[Serializable]
public class Move_Stock { public int city_id, store_id, object_id, player_id, qta, buy_price, sell_price; }

/// <summary>Request of /MoveList_Move_Stock and /UseList_Move_Stock.</summary>
[Serializable]
public class List_Move_Stock { public List<Move_Stock> listStock = new List<Move_Stock>(); }

/// <summary>Request of /Object_Redeem.</summary>
public class Object_Redeem
{
    public int player_id;
    public string code;
}

/// <summary>Reply of /Object_Redeem.</summary>
[Serializable]
public class Result { }

/// <summary>Generated shop price and stock of an article (session cache).</summary>
public class Item_Created { public int city_id, store_id, object_id, inventory, price_buy, price_sell; }

/// <summary>The session's generated articles.</summary>
public class Item_Created_List { public List<Item_Created> ItemCreated = new List<Item_Created>(); }

/// <summary>Money split in coins (MoneyConverter.conversion).</summary>
public class PlayerMoney { public int gold, silver, bronze; }

[Serializable]
public class Player_Money { }

[Serializable]
public class Response_MoveStok { }

// ---- Forces & battle
/// <summary>Request of /GetForce_Player.</summary>
public class Get_Force_player { public int player_id; }

/// <summary>Reply of /GetForce_Player.</summary>
[Serializable]
public class Npc_Force_player_List { public List<Npc_Force_Player> Force_player; }

/// <summary>The player's troops of one profession.</summary>
[Serializable]
public class Npc_Force_Player
{
    public int profession_id;
    public string code;
    public int qta, qta_in_use;
}

/// <summary>Request and reply of /PutForce_Reinforcement.</summary>
[Serializable]
public class Npc_Reinforcement { public int mode, player_id, city_id, p14, p15, p16, p22, p23, p24, p25, p27, o894, o950, o917, o928, family_point, personal_point; }

/// <summary>Request of /Battle_System.</summary>
public class Battle_System
{
    public string battle_uid;
    public int costo, duration, player_id, language_id, city_id;
    public string percentage_victory, percentage_lose;
    public decimal dado;
    public int capture, obj_959, obj_958, obj_957, obj_939, obj_894, obj_928, obj_950, obj_917;
    public int p_14, p_23, p_15, p_24, p_16, p_25, p_22, p_27;
    public int reward_player, reward_family, city_size;
}

/// <summary>One battle (battleData.p4, /GetList_Battle).</summary>
[Serializable]
public class Battle_Short
{
    public string battle_uid;
    public int city_id;
    public string city_image, city_name;
    public decimal percentage_victory, percentage_lose, dado;
    public int reward_family, reward_player, stato, duration;
    public DateTime date_start;
    public Moviment_Step_List movimentList;
}

/// <summary>battleData.p4; reply of /GetList_Battle.</summary>
[Serializable]
public class Battle_Short_List { public List<Battle_Short> BattleShortList = new List<Battle_Short>(); }

/// <summary>Request of /GetList_Battle.</summary>
public class GetBattle_List { public int state, player_id; }

/// <summary>A special ability of a noble, values per level.</summary>
public class Npc_Special_Ability
{
    public int ability_id;
    public string ability_title, ability_description;
    public int level, l1, l2, l3, l4, l5, l6, l7, l8, l9, l10;
    public string t1, t2, t3, t4, t5, t6, t7, t8, t9, t10;
}

/// <summary>One balance row.</summary>
public class Npc_Balance
{
    public string code;
    public int money;
    public DateTime data;
}

// ---- Missions & movements
/// <summary>Request of /GetMoviment_Step.</summary>
public class Get_Moviment_Step_List { public int player_id, object_id_player, object_id_target; }

/// <summary>Reply of /GetMoviment_Step.</summary>
[Serializable]
public class Moviment_Step_List { public List<Moviment_Step> Moviment_Step; }

/// <summary>One step of a route.</summary>
[Serializable]
public class Moviment_Step
{
    public int id, object_id_start, object_id_end;
    public string description_start, description_end;
    public int travel_total, family_id;
    public string family_emblem;
}

/// <summary>Request of /Update_PlayerRewards.</summary>
public class Send_Update_Reward { public int player_id, money, point_in_family, family_point; }

/// <summary>One commercial route.</summary>
public class Commercial_Route
{
    public int object_id;
    public string object_name, object_image, player_property, player_reputation;
}

[Serializable]
public class List_Commercial_Route { }

// ---- Messages
/// <summary>Request of /Get_Messages.</summary>
public class Get_ListMessages { public int player_id; }

/// <summary>Reply of /Get_Messages.</summary>
[Serializable]
public class List_Messages { public List<Messages> list; }

/// <summary>One message.</summary>
[Serializable]
public class Messages
{
    public int row_id;
    public string msg_from, subject, msg_text;
    public DateTime dateIns;
    public int readed, deleted;
}

/// <summary>Request of /Ins_PMessages.</summary>
public class Ins_Messages { public string msg_from, msg_to, subject, msg_text; }

/// <summary>Request of /Read_Messages and /Delete_Messages.</summary>
public class Act_Messages { public int id; }

// ---- Auction
/// <summary>Request of /GetList_Auction.</summary>
public class Get_List_Auction { public int propertyplayer_id, language_id, activity_id; }

/// <summary>Reply of /GetList_Auction.</summary>
[Serializable]
public class List_Auction
{
    public List<Auction> AuctionList;
    public int TimetoNew;
}

/// <summary>One auction.</summary>
[Serializable]
public class Auction
{
    public int activity_id, object_id;
    public string industry_type, city, object_image;
    public int production_value, bid_auction, sell_value, second_toend, bidplayer_id;
    public string bidplayer_name, bidplayer_emblem, bidplayer_family_image;
    public List<AuctionProduction> AuctionProductionList;
}

/// <summary>One resource produced by an auctioned property.</summary>
[Serializable]
public class AuctionProduction
{
    public int resource_id;
    public string image;
    public int qta;
}

/// <summary>Request of /PutBid_Auction.</summary>
public class Put_Bid_Auction { public int activity_id, player_id, bid; }

// ---- Ransom
/// <summary>Request of /GetList_Ransom.</summary>
public class Get_ListRansom { public int family_id; }

/// <summary>Reply of /GetList_Ransom.</summary>
[Serializable]
public class List_Ransom { public List<Ransom> ransom; }

/// <summary>One ransom.</summary>
[Serializable]
public class Ransom { public int id, city_id, noble, money, reputation_family, reputation_personal; }

/// <summary>Request of /FreeRansom.</summary>
public class Free_Ransom { public int id, player_id; }

// ---- Family
/// <summary>Request of /Get_Family.</summary>
public class GetFamily { public int language_id; }

/// <summary>Reply of /Get_Family.</summary>
[Serializable]
public class FamilyList { public List<FamilyData> FamilyData; }

/// <summary>One family.</summary>
[Serializable]
public class FamilyData
{
    public int family_id;
    public string family_name, family_image;
    public int family_language;
    public List<FamilyInCities> Cities;
}

/// <summary>A city of a family.</summary>
[Serializable]
public class FamilyInCities
{
    public int city_id;
    public string city_image, city_description;
}

/// <summary>Request of /FamilySave.</summary>
public class WriteFamily
{
    public int player_id, family_id, city_id;
    public string player_emblem, player_name;
}

// ---- Fortress
/// <summary>Request of /Get_FortressLevel.</summary>
public class GetIstance { public int istance_id; }

/// <summary>Reply of /Get_FortressLevel.</summary>
[Serializable]
public class FortressLevelList { public List<FortressLevel> objects; }

/// <summary>Quantities of an object needed for each fortress level.</summary>
[Serializable]
public class FortressLevel { public int object_id, qta_lv2, qta_lv3, qta_lv4, qta_lv5; }

/// <summary>Request of /Get_FortressDonations.</summary>
public class Get_FortressDonation { public int family_id, fortress_level; }

/// <summary>Reply of /Get_FortressDonations.</summary>
[Serializable]
public class FortressDonationList { public List<FortressDonation> objects; }

/// <summary>Quantity of an object donated.</summary>
[Serializable]
public class FortressDonation { public int object_id, qta; }

/// <summary>Request of /Put_FortressDonations.</summary>
[Serializable]
public class Put_FortressDonation { public int object_id, player_id, qta; }

// ---- Medals
/// <summary>Request of /Get_IstanceMedal.</summary>
public class GetMedals { public int player_id; }

/// <summary>Reply of /Get_IstanceMedal.</summary>
[Serializable]
public class PlayerMedals
{
    public string player_name, player_emblem, family_name, family_emblem, family_rank;
    public List<Medal> medal;
}

/// <summary>One medal.</summary>
[Serializable]
public class Medal
{
    public string era;
    public int era_age;
    public string type;
}

/// <summary>The game age (reply of /Get_Istance).</summary>
public class IstanceInfo
{
    public string era;
    public int era_age;
}

// ---- Investment & industry
/// <summary>Request of /GetPlayerIndustry.</summary>
public class Get_Player_Industry { public int player_id, city_id, language_id; }

/// <summary>Reply of /GetPlayerIndustry.</summary>
[Serializable]
public class Player_Industry { public List<Player_Industry_Row> industry; }

/// <summary>One industry.</summary>
[Serializable]
public class Player_Industry_Row { public int object_id, number, power, family_id; }

/// <summary>Request of /GetPlayerInvestmentOnCity.</summary>
public class Get_Investment_OnCity { public int player_id, city_id; }

/// <summary>Reply of /GetPlayerInvestmentOnCity.</summary>
[Serializable]
public class Investment_OnCity { public int money, reputation_personal, reputation_family; }

/// <summary>Request of /PutPlayerInvestmen_OnCity.</summary>
public class Put_Investment_OnCity { public int player_id, city_id, money; }

/// <summary>Request of /RetirePlayerInvestmen_OnCity.</summary>
public class Retire_Investment_OnCity { public int player_id, city_id; }

/// <summary>Request of /Player_Action.</summary>
public class PlayerActionReuqest { public int player_id, language_id, city_id, mode; }

/// <summary>Request of /Update_PlayerMoney.</summary>
public class Update_Player_Money
{
    public int player_id, money;
    public string code;
}

/// <summary>An owned commercial property.</summary>
[Serializable]
public class Commercial
{
    public int city_id, object_id;
    public string image, description, city;
    public int state, value;
}

[Serializable]
public class List_Commercial { }

// ---- Config files
/// <summary>shop.txt.</summary>
public class Stores { public Store_Configuration store_configuration; }

public class Store_Configuration
{
    public List<Store> stores;
    public Inventory_Configurations inventory_configurations;
}

/// <summary>Store ids (comma-separated) of a city level.</summary>
public class Store
{
    public int level;
    public string store;
}

public class Inventory_Configurations { public List<StoresConfiguration> stores_configurations; }

/// <summary>One store and its articles.</summary>
[Serializable]
public class StoresConfiguration
{
    public int store_id;
    public string image;
    public List<Item> item;
}

/// <summary>One shop article.</summary>
[Serializable]
public class Item
{
    public int object_id, min_buy_price, min_sell_price, max_sell_price, qta_max, can_buy;
    public string image;
}

/// <summary>defence_system.txt.</summary>
public class Defence_Config { public List<Level_Config> level_config; }

/// <summary>Garrison of a city size.</summary>
public class Level_Config
{
    public int size, center, center_percent, left, left_percent, right, right_percent;
    public List<Profession> professions;
}

public class Profession { public int id, qta; }

/// <summary>defence_value.txt.</summary>
public class Defence_Config_Value { public Type_Objects type_objects; }

public class Type_Objects
{
    public Defence_Forces forces;
    public Defence_Options options;
}

/// <summary>Index 0-7 = professions 14, 23, 15, 24, 16, 25, 22, 27.</summary>
public class Defence_Forces { public List<Defence_Force> force; }

public class Defence_Force { public int power, cost; }

/// <summary>Index i = battle option i+1.</summary>
public class Defence_Options { public List<Defence_Option> option; }

public class Defence_Option
{
    public decimal cost, time, malus;
    public int power;
}

/// <summary>investment_system.txt.</summary>
public class Investiments_Config { public Investiments investiments; }

public class Investiments { public List<Investiment> investiment; }

/// <summary>One investment plan.</summary>
[Serializable]
public class Investiment { public string txt, money, reputation_family, reputation_player; }

/// <summary>tax_scale.txt.</summary>
public class tax_value { }

// ---- Local save records
/// <summary>moviments.p4.</summary>
public class MovimentList { public List<SingleMoviment> _singlemoviment = new List<SingleMoviment>(); }

/// <summary>One movement ("Mission"/"Battle"); state 1 = finished.</summary>
public class SingleMoviment
{
    public string uid, type;
    public DateTime date_start;
    public int state;
    public List<ListStepInMoviment> _moviment = new List<ListStepInMoviment>();
}

public class ListStepInMoviment { public int city_id, target_id, time; }

// ---- Player records
/// <summary>The login record (savedData.p4); player_id 0 = nobody logged in.</summary>
public class LoggedPlayer
{
    public int player_id, city_id;
    public string city_name;
    public int city_x, city_y, family_id, sabotagecount;
}

/// <summary>Request of /Get_PlayerInGame.</summary>
public class Get_PlayerInGame { public int player_id; }

/// <summary>Reply of /Get_PlayerInGame.</summary>
public class PlayerInGame { public PlayerInGameInformations PlayeringameInformations; }

/// <summary>The player's game state.</summary>
public class PlayerInGameInformations
{
    public int player_id;
    public string name;
    public int money, family_id;
    public string family_name;
    public int family_rank_id, family_reputation;
    public string family_emblem, emblem_name;
    public int fortress_level, max_battle, city_id;
    public string city_name;
    public int city_x, city_y;
}

// ---- Enums
public enum FortUpgradeEnum { UP1 = 1, UP2, UP3, UP4, UP5 }
