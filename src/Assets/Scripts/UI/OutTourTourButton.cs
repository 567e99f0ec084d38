/*
 * Switches the tour button between its start and resume states, depending on whether the
 * single-player tour has begun. In the resume state it shows progress over the normal etapes as a
 * label and a slider.
 */
using UnityEngine;


public class OutTourTourButton : MonoBehaviour
{
	// Cached GameObjects (used to toggle visibility on the two sub-states)
	public GameObject StartParent;
	public GameObject ResumeParent;

    public UILabel ProgressBarLabel;
    public UISlider ProgressBarSlider;

    // Use this for initialization
    private void Start()
    {
        this.UpdateButtonState();
    }

    public void Reset()
    {
        this.UpdateButtonState();
    }
    
    private void UpdateButtonState()
    {
        if (!Singleton<GameDataManager>.Instance.SingleplayerStateData.TourStarted)
        {
            this.StartParent.SetActive(true);
            this.ResumeParent.SetActive(false);
        }
        else
        {
            this.StartParent.SetActive(false);
            this.ResumeParent.SetActive(true);

            this.SetTourProgress();
        }
    }

    private void SetTourProgress(){
        int numberOfEtapes = Singleton<GameDataManager>.Instance.GetNumberOfNormalEtapes();

        //Get total progress
        int currentProgress = Singleton<GameDataManager>.Instance.SingleplayerStateData.CurrentEtapeId -1 -4;

        // For CurrentEtapeId 8 and 20 normal etapes, progress is 8 - 1 - 4 = 3. This shows as
        // "3/20", with the slider at 0.15.
        ProgressBarLabel.text = currentProgress.ToString("0") + "/" +  numberOfEtapes.ToString("0");
        ProgressBarSlider.value = ((float)currentProgress)/((float)numberOfEtapes);
    }
}
