using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A city or fortress button on the map: name, image, owner emblems, population, disasters, quest
/// mark and battle countdown. A click opens the city panel.
/// </summary>
public class CityMap_Controller : MonoBehaviour
{
    public InMapObject original_data;
    public Text t_nome;
    public Image i_city;
    public Image i_playersimbol;
    public Image i_reputationplayer;
    public Image i_sommossa;
    public Image i_peste;
    public Image i_incendi;
    public Animation a_flame;

    public GameObject p_data;
    public Text t_population;
    public Text t_noble;
    public string populationLabel;
    public string nobleLabel;
    public int data_show = 0;

    public GameObject p_quest;
    public Image i_face;
    public GameObject i_accepted;

    public Text t_time_battle;
    public float timerMax = 0;

    void Awake()
    {
        // The city object itself is the button.
        GetComponent<Button>().onClick.AddListener(OnClick);
    }

    public void OnClick()
    {
        GameController.Instance.ShowInfoPanel(this);
    }

    /// <summary>
    /// Binds the button to its map object: renamed "obj_id" ("fortress_id" for point 30), placed
    /// at the object's map cell. Mode 1 shows the data panel.
    /// </summary>
    public void Init(InMapObject data, int mode, string populationLabel, string nobleLabel)
    {
        original_data = data;
        this.populationLabel = populationLabel;
        this.nobleLabel = nobleLabel;
        if (data.point == 30)
        {
            gameObject.name = "fortress_" + data.object_id;
        }
        else
        {
            gameObject.name = "obj_" + data.object_id;
        }
        transform.localPosition = MapUtils.Instance.GetMapPosition(new Vector3(data.x, data.y, 0f), 0);
        t_nome.text = data.description;
        i_city.sprite = Resources.Load<Sprite>("object/" + data.image.Replace(".png", string.Empty));
        p_quest.SetActive(false);
        i_accepted.SetActive(false);
        t_time_battle.gameObject.SetActive(false);
        p_data.SetActive(false);
        data_show = mode;
        if (data_show == 1)
        {
            show_data();
        }
    }

    /// <summary>
    /// Redraws owner, population and disasters from original_data.
    /// </summary>
    public void show_data()
    {
        InMapObject data = original_data;
        p_data.SetActive(true);
        i_playersimbol.gameObject.SetActive(data.propertyplayer_id > 0);
        if (data.propertyplayer_id > 0)
        {
            i_playersimbol.sprite = Resources.Load<Sprite>("emblem/" + data.propertyplayer_simbol.Replace(".png", string.Empty));
        }
        // A fortress belongs to a family, a city to a player and the player's family.
        int family_id = data.point == 30 ? data.family_id : data.propertyplayer_family_id;
        i_reputationplayer.gameObject.SetActive(family_id > 0);
        if (family_id > 0)
        {
            i_reputationplayer.sprite = Resources.Load<Sprite>("emblem_custom/" + (data.point == 30 ? data.family_emblem : data.propertyplayer_family_emblem));
        }
        t_population.text = populationLabel + " " + data.population.ToString("n0").Replace(",", ".");
        // Nobles are 0.2% of the population and are shown for cities above size 6, as the city panel does.
        t_noble.gameObject.SetActive(data.point > 6 && data.point != 30);
        t_noble.text = nobleLabel + " " + (data.population * 0.2 / 100d).ToString("n0").Replace(",", ".");
        i_sommossa.gameObject.SetActive(data.sommossa == 1);
        i_peste.gameObject.SetActive(data.peste == 1);
        i_incendi.gameObject.SetActive(data.incendio == 1);
        a_flame.gameObject.SetActive(data.incendio == 1);
    }

    /// <summary>
    /// Shows a mission offer: the quest giver's face. An accepted mission keeps its own face.
    /// </summary>
    public void ShowQuest(int type_id, string face, string cityName)
    {
        original_data.inquest = 1;
        p_quest.SetActive(true);
        if (!i_accepted.activeSelf)
        {
            i_face.sprite = Resources.Load<Sprite>("face/" + face);
        }
    }

    public void acceptedQuest(string face)
    {
        p_quest.SetActive(true);
        i_accepted.SetActive(true);
        i_face.sprite = Resources.Load<Sprite>("face/" + face);
    }

    public void noQuest()
    {
        original_data.inquest = 0;
        p_quest.SetActive(false);
        i_accepted.SetActive(false);
    }

    /// <summary>
    /// Starts the countdown of a battle on this city; it hides itself and resets timerMax at 0.
    /// </summary>
    public void show_time_battle(int seconds)
    {
        timerMax = seconds;
        t_time_battle.gameObject.SetActive(seconds > 0);
    }

    void Update()
    {
        if (timerMax > 0)
        {
            timerMax -= Time.deltaTime;
            if (timerMax <= 0)
            {
                timerMax = 0;
                t_time_battle.gameObject.SetActive(false);
            }
            int s = (int)timerMax;
            t_time_battle.text = string.Format("{0:00}:{1:00}:{2:00}", s / 3600, (s / 60) % 60, s % 60);
        }
    }
}
