/*
 * Hides a slider's fill graphic while its value is at or below threshold and shows it otherwise,
 * in edit mode too. Update caches the last seen value and toggles the fill only when that value
 * changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 滑桿 - 若數值未達設定閥值時 會隱藏血條
/// </summary>
[ExecuteInEditMode]
public class SliderFiller : MonoBehaviour
{
    public float threshold;

    Slider slider;
    GameObject filler;
    bool changed;
    /// <summary>
    /// Start tests this initial cached value rather than the slider's real value. Update then
    /// catches up on the first frame where they differ.
    /// </summary>
    float sliderValue = 0.012f;

    private void Start()
    {
        slider = GetComponent<Slider>();
        filler = slider.fillRect.gameObject;
        if (sliderValue <= threshold) {
            filler.SetActive(false);
        } else {
            filler.SetActive(true);
        }
    }

    private void Update()
    {
        if (slider == null) {
            slider = GetComponent<Slider>();
        }

        if (slider.value != sliderValue) {
            sliderValue = slider.value;
            changed = true;
        }

        if (changed) {
            filler = slider.fillRect.gameObject;
            if (sliderValue <= threshold) {
                filler.SetActive(false);
            } else {
                filler.SetActive(true);
            }
            changed = false;
        }
    }
}
