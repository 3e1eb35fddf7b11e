using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Progress bar: fill shows where CurrentValue lies between minValue and maxValue.
/// </summary>
public class LevelBar : MonoBehaviour
{
    public Image fill;
    public float minValue = 0;
    public float maxValue = 1;
    private float currentValue;

    public float CurrentValue
    {
        get { return currentValue; }
        set
        {
            currentValue = value;
            fill.fillAmount = Mathf.Clamp01((value - minValue) / (maxValue - minValue));
        }
    }
}
