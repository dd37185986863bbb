/*
 * Shows the slider's value times multiplicador, rounded, in this object's Text, both at start and
 * after every change.
 */
using UnityEngine;
using UnityEngine.UI;

public class SliderValueChange : MonoBehaviour {

	public int multiplicador = 1;
	public Slider mainSlider;
	public void Start()
	{
		
		// A value of 0.37 with multiplicador 100 shows "37".
		GetComponent<Text>().text = Mathf.Round(mainSlider.value * multiplicador).ToString();
		mainSlider.onValueChanged.AddListener((float a)=> {ValueChangeCheck();});
	}
	public void ValueChangeCheck()
	{
		GetComponent<Text>().text = Mathf.Round(mainSlider.value * multiplicador).ToString();
	}
}
