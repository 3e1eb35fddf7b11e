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
