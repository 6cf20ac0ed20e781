/*
 * Colors a slider fill supplied by the subclass green, yellow or red according to the fraction of
 * the slider's maximum that its value holds.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractHitPointsUI : MonoBehaviour
{
    [Range(0.0f, 1.0f)]
    [SerializeField]
    protected float greenYellowColorThreshold;

    [Range(0.0f, 1.0f)]
    [SerializeField]
    protected float redColorThreshold;

    protected abstract Slider HitPointsSlider { get; }
    protected abstract Image HitPointsSliderFill { get; }

    [Range(0.0f, 1.0f)]
    [SerializeField]
    protected float lerpValue = 0.5f;

    /// <summary>
    /// Later checks overwrite earlier ones, so red wins over yellow; with maxValue 100 and
    /// thresholds 0.5 and 0.2, a value of 60 gives green, 50 yellow and 20 red.
    /// </summary>
    protected void ChangeHealthBarColor(float greenYellowThreshold, float redThreshold)
    {
        if(HitPointsSlider.value > greenYellowThreshold * HitPointsSlider.maxValue)
        {
            HitPointsSliderFill.color = Color.green;
        }

        if(HitPointsSlider.value <= greenYellowThreshold * HitPointsSlider.maxValue)
        {
            HitPointsSliderFill.color = Color.yellow;
        }

        if(HitPointsSlider.value <= redThreshold * HitPointsSlider.maxValue)
        {
            HitPointsSliderFill.color = Color.red;
        }
    }
}
