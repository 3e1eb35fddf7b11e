/*
 * One family button in the choice list. Init fills it from a FamilyData and places it under the
 * "p_emblem_family" group, and Select marks it as the only selected button and passes its data to
 * Family.GoCity.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class Family_Controller : MonoBehaviour
{
    public Text t_description;
    public Button b_family;
    public Image i_language;
    public GameObject p_select;
    public FamilyData  family { get; private set; }

    public FamilyData _originaldata;

    public void Init(FamilyData data)
    {
        _originaldata = data;
        gameObject.name = "family_" + data.family_id;

        // The ".png" suffix is stripped because Resources.Load takes paths without an extension.
        string path = "emblem_custom/" + data.family_image;
        path = path.Replace(".png", string.Empty);
        Image img = b_family.GetComponent<Image>();
        img.sprite = Resources.Load<Sprite>(path);

        // Language 1 shows the English flag; any other value shows the Italian one.
        if (data.family_language == 1)
        {
            i_language.sprite = Resources.Load<Sprite>("image/eng");
        }
        else
        {
            i_language.sprite = Resources.Load<Sprite>("image/ita");
        }

        GameObject grp = GameObject.Find("p_emblem_family");
        gameObject.transform.SetParent(grp.transform);
        gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
        gameObject.transform.position = new Vector3(gameObject.transform.position.x, gameObject.transform.position.y, 100f);
       
        t_description.text = data.family_name;

    }

    public void Select()
    {
        // Clearing every button first leaves this one as the only marked selection.
        Cancel();
        p_select.SetActive(true);
        Family.Instance().GoCity(this._originaldata);
    }

    public void NoSelect()
    {
        p_select.SetActive(false);
    }

    public void Cancel()
    {

        GameObject grp = GameObject.Find("p_emblem_family");
        if (grp != null && grp.activeInHierarchy)
        {
            // Each child of the group is expected to carry a Family_Controller.
            foreach (Transform trans in grp.transform)
            {
                Family_Controller f_cnt = trans.GetComponent<Family_Controller>();
                f_cnt.NoSelect();

            }
        }
        
    }


}
