using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A medal of an age: mode is the medal kind ("1all", "1gen", ...), age the era name, age_int the
/// era number.
/// </summary>
public class medals_controller : MonoBehaviour
{
    public string age;
    public string mode;
    public int age_int;
    public Image i_medal;
    public Text t_age;

    public void Init()
    {
        i_medal.sprite = Resources.Load<Sprite>("medals/" + mode + "_" + age_int);
        t_age.text = age + " " + age_int;
    }

    public void Append()
    {
        GameObject grp = GameObject.Find("grp_medal_profile");
        gameObject.transform.SetParent(grp.transform);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }
}
