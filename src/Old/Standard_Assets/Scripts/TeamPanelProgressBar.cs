/*
 * Fills three stacked sliders and two labels for one team stat: its current level, its target
 * level and a bike bonus. One method stacks the bike share on top of a scaled stat, and the other
 * uses the whole bar and empties the bike slider.
 */
using UnityEngine;

public class TeamPanelProgressBar : MonoBehaviour
{
    public UISlider realValueBar;
    public UISlider idealValueBar;
    public UISlider bikeValueBar;
    public UILabel bikeInfluenceLabel;
    public UILabel valueLabel;

    public void SetProgressBar(float averageValue, float avarageEnergy, float defaultValue, int bikeInfluence, int maxInfluence, bool markRed = false, bool markGreen = false)
    {
        // The bike takes at most 0.3 of the bar. For example, 5 of 10 gives 0.15. A zero
        // maxInfluence gives an infinite or NaN share rather than an exception.
        float bikeShare = (((float)bikeInfluence) / ((float)maxInfluence)) * 0.3f;
        // Dividing by 10 and then by 1.4285715 (10/7) maps 0–10 onto 0–0.7, so a full stat plus a
        // full bike reaches 1.0. For example, 10 gives 0.7, plus 0.15 gives 0.85.
        this.idealValueBar.value = (((defaultValue / 10f) / 1.4285715f) + bikeShare);
        this.realValueBar.value = (((averageValue / 10f) / 1.4285715f) + bikeShare);
        this.bikeValueBar.value = bikeShare;
        if (this.bikeInfluenceLabel != null)
        {
            this.bikeInfluenceLabel.text = "+" + bikeInfluence.ToString();
        }
        if (this.valueLabel != null)
        {
            // The label shows ten times the value, rounded, so 7.46 shows as "75".
            this.valueLabel.text = (averageValue * 10f).ToString("0");
            // Red takes priority over green, and white is used when neither flag is set.
            this.valueLabel.color = !markRed ? (!markGreen ? Color.white : Color.green) : Color.red;
        }
    }

    public void SetProgressBarWithoutBikeInfluence(float currentValue, float perfectValue, bool markRedIfNotFull = false, bool markGreen = false)
    {
        // Without a bike share, 0–10 maps directly onto the full 0–1 slider range.
        this.idealValueBar.value = perfectValue / 10f;
        this.realValueBar.value = currentValue / 10f;
        this.bikeValueBar.value = 0f;
        if (this.bikeInfluenceLabel != null)
        {
            this.bikeInfluenceLabel.text = string.Empty;
        }
        if (this.valueLabel != null)
        {
            this.valueLabel.text = (currentValue * 10f).ToString("0");
            // The label turns red only when the flag is set and current is below perfect.
            // Otherwise it follows markGreen.
            this.valueLabel.color = (!markRedIfNotFull || (perfectValue <= currentValue)) ? (!markGreen ? Color.white : Color.green) : Color.red;
        }
    }
}
