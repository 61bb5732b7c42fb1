/*
 * Dev panel that shows the screen height and lets a slider or a text field set the UI scale height
 * threshold. The two controls mirror each other, and Update rewrites the height label only when
 * the height changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIScalerDevSettings : MonoBehaviour
{
    public Text HeightValue;
    public InputField InputField;
    public Slider Slider;

    float oldScreenHeight;

    public void OnSliderChange(float value)
    {
        InputField.text = value.ToString();
        UIScaleController.HeightThreshold = value;
    }

    public void OnInputFieldChange(string value)
    {
        // Skips the slider write when the text already matches the slider, avoiding a loop between
        // the two controls.
        if (value != Slider.value.ToString())
        {
            // float.Parse throws on text that is not a number, such as an empty field.
            Slider.value = float.Parse(value);
        }
    }

    void Start()
    {
        var height = UIScaleController.ScreenHeight;
        HeightValue.text = height.ToString();
        Slider.value = UIScaleController.HeightThreshold;

        oldScreenHeight = height;
    }

    void Update()
    {
        if (UIScaleController.ScreenHeight!= oldScreenHeight)
        {
            var height = UIScaleController.ScreenHeight;
            HeightValue.text = height.ToString();
            
            oldScreenHeight = height;
        }
    }
}
