/*
 * Shows an integer progress from 0 to 100 through the fill amount of the Image on the same object,
 * and resets it to zero at start and on full progress.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProgressBar : MonoBehaviour
{
    private Image foregroundImage;

    private void Start()
    {
        foregroundImage = gameObject.GetComponent<Image>();
        Value = 0;
    }

    public void TweenedSomeValue(int val)
    {
        Value = val;
    }

    public int Value
    {
        // The getter truncates, so a fill of 0.456 reads as 45; before Start has found the Image,
        // it reads 0 and the setter does nothing.
        get { return foregroundImage != null ? (int)(foregroundImage.fillAmount * 100) : 0; }
        set
        {
            if(foregroundImage != null)
                foregroundImage.fillAmount = value / 100f;
        }
    }

    public void OnFullProgress()
    {
        Value = 0;
    }
}
