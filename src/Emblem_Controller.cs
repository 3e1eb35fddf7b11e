using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One emblem the new player can choose in the family wizard; only one shows as selected.
/// </summary>
public class Emblem_Controller : MonoBehaviour
{
    public Image i_emblem;
    public GameObject p_select;
    public Button b_emblem;
    public string emblem_name;

    void Awake()
    {
        b_emblem.onClick.AddListener(Select);
    }

    public void Init(UnityEngine.Object emblem)
    {
        emblem_name = emblem.name;
        gameObject.name = "emblem_" + emblem.name;
        i_emblem.sprite = emblem as Sprite;
        gameObject.transform.SetParent(Family.Instance().p_emblem.transform);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
    }

    public void Select()
    {
        // The other emblems of the list lose their highlight first.
        foreach (Transform trans in transform.parent)
        {
            trans.GetComponent<Emblem_Controller>().NoSelect();
        }
        p_select.SetActive(true);
        Family.Instance().Emblem_Selected(emblem_name);
    }

    public void NoSelect()
    {
        p_select.SetActive(false);
    }
}
