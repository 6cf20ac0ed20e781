/*
 * Shows a boss's health on a slider. ShowBossHealth stores the boss, sets the slider's maximum to
 * its starting health and shows the fill and background. After that, Update copies the boss's
 * Health into the slider each frame and recolors the fill. Child components are looked up by name
 * on first access and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class BossHitPointsUI : AbstractHitPointsUI
{
    private Enemy boss;
    private Enemy[] enemiesInScene;

    private Slider hitPointsSlider;
    protected override Slider HitPointsSlider
    {
        get
        {
            if(hitPointsSlider == null)
            {
                hitPointsSlider = Utils.ExpectComponentInChildren<Slider>(gameObject, "Boss HP Slider");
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

    private Image hitPointsSliderBackground;
    private Image HitPointsSliderBackground
    {
        get
        {
            if(hitPointsSliderBackground == null)
            {
                hitPointsSliderBackground = Utils.ExpectComponentInChildren<Image>(gameObject, "Empty");
            }

            return hitPointsSliderBackground;
        }
    }

    private void Update()
    {
        // Until a boss is shown, the slider keeps its value but is still recolored every frame.
        if(boss != null)
        {
            HitPointsSlider.value = boss.Health;
        }

        ChangeHealthBarColor(greenYellowColorThreshold, redColorThreshold);
    }

    public void ShowBossHealth(Enemy boss)
    {
        this.boss = boss;
        HitPointsSlider.maxValue = boss.StartingHealth;
        HitPointsSliderFill.enabled = true;
        HitPointsSliderBackground.enabled = true;
    }

    /// <summary>
    /// Only the images are hidden; the stored boss stays set, so Update keeps writing its health
    /// into the hidden slider.
    /// </summary>
    public void HideBossHealth()
    {
        HitPointsSliderFill.enabled = false;
        HitPointsSliderBackground.enabled = false;
    }
}
