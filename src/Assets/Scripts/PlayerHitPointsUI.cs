using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Script to control the player's health bar
/// </summary>
public class PlayerHitPointsUI : AbstractHitPointsUI
{
    private Player player;

    private float currentSliderSize;

    private Slider hitPointsSlider;
    protected override Slider HitPointsSlider
    {
        get
        {
            // Found by child name on first use and then cached, so the search runs once.
            if(hitPointsSlider == null)
            {
                hitPointsSlider = Utils.ExpectComponentInChildren<Slider>(gameObject, "HP Slider");
            }

            return hitPointsSlider;
        }
    }

    private Image hitPointsSliderFill;
    protected override Image HitPointsSliderFill
    {
        get
        {
            if(hitPointsSliderFill == null)
            {
                hitPointsSliderFill = Utils.ExpectComponentInChildren<Image>(gameObject, "Fill");
            }

            return hitPointsSliderFill;
        }
    }

    /// <summary>
    /// Make sure the healthbar starts with the correct values
    /// </summary>
    private void Start()
    {
        player = Utils.ExpectComponentInLoadedScenes<Player>();
        // Set directly rather than lerped, so the bar starts at the player's health instead of
        // sliding there from the slider default.
        HitPointsSlider.value = player.HitPoints;
    }

    private void Update()
    {
        // Each frame closes a lerpValue fraction of the remaining gap; value 10, target 6,
        // lerpValue 0.1 gives 9.6.
        HitPointsSlider.value = Mathf.Lerp(HitPointsSlider.value, player.HitPoints, lerpValue);

        // A green-yellow threshold of 0 turns colour changes off.
        if(greenYellowColorThreshold != 0f)
        {
            ChangeHealthBarColor(greenYellowColorThreshold, redColorThreshold);
        }
    }

    /// <summary>
    /// Increase the width and maximum value of the healthbar whenever
    /// the player picks up a pink popcorn, e.g. whenever the player's
    /// max health increases
    /// </summary>
    public void IncreasePlayerHealthBar()
    {
        RectTransform rect = HitPointsSlider.GetComponent<RectTransform>();
        // Each call adds 0.15 to the x scale and moves the bar 30 units left, and repeated calls
        // add up.
        rect.localScale += new Vector3(0.15f, 0.0f);

        rect.localPosition -= new Vector3(30.0f, 0.0f);

        // Reads MaxHitPoints at call time, so call this after the player's max has been raised.
        HitPointsSlider.maxValue = player.MaxHitPoints;
    }
}
