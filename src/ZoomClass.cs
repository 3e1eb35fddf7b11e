/*
 * Keeps a zoom value between minScale and maxScale and enables the two buttons to match: at the
 * top b_max is disabled, and at the bottom b_min is.
 */
using UnityEngine;
using UnityEngine.UI;

public class ZoomClass : MonoBehaviour {

	public Image map;
	private float currentScale = 1;
	public float minScale,maxScale;

	public Button b_min;
	public Button b_max;

	public void Zoom(float increment){
		currentScale += increment;
		if(currentScale >= maxScale){
			currentScale = maxScale;
			b_min.interactable = true;
			b_max.interactable = false;
		} else if (currentScale <= minScale){
			currentScale = minScale;
			b_min.interactable = false;
			b_max.interactable = true;
		} else {
			b_min.interactable = true;
			b_max.interactable = true;
		}
	}

}
