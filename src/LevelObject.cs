/*
 * Shows one required resource with a progress bar. show sets the goal and keeps its " (N)" suffix.
 * show_doned, which needs show to run first, prefixes the amount already given and enables the
 * select button until the goal is met.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class LevelObject : MonoBehaviour {

    public Image i_object;
    public Text t_description;
    public Text t_number;
    public int object_id;
    public LevelBar level;
    public Button b_select;
    public string t_original;

    public void show(int qtaneeded)
    {
        t_description.text = Singleton<DIC>.Instance.LMan.getString("obj_"+object_id);
        i_object.sprite = UnityEngine.Resources.Load<Sprite>(Singleton<DIC>.Instance.LMan.getString("i_obj_"+object_id));
        i_object.preserveAspect =true;
        t_number.text =" ("+qtaneeded.ToString("n0").Replace(",", ".")+")";
        t_original = t_number.text; 
        level.minValue = 0;
        level.maxValue = qtaneeded;
    }  
    
    public void show_doned(int qtadoned)
    {
        t_description.text = Singleton<DIC>.Instance.LMan.getString("obj_"+object_id);
        i_object.sprite = UnityEngine.Resources.Load<Sprite>(Singleton<DIC>.Instance.LMan.getString("i_obj_"+object_id));
        i_object.preserveAspect =true;
        // After show(1500), calling show_doned(200) sets the text to "200 (1.500)".
        t_number.text =qtadoned.ToString("n0").Replace(",", ".")+t_original ;
        level.CurrentValue = qtadoned;
        // Reaching or passing the goal disables the button.
        if (qtadoned >= level.maxValue)
        {
            b_select.interactable=false;
            t_number.color=Color.white;
        }else{
            
            b_select.interactable=true;
            t_number.color=Color.gray;
        }
        
        this.b_select.gameObject.SetActive(true);
        // Old listeners are removed so that repeated calls leave a single handler, which calls
        // show_fortressdonation_resource with this object_id.
        this.b_select.onClick.RemoveAllListeners();
        this.b_select.onClick.AddListener(() =>{
            Singleton<Player>.Instance.show_fortressdonation_resource(object_id);
        });
    
     } 
}
