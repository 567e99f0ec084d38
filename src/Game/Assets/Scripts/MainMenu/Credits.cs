/*
 * Builds a credits list from localization keys and scrolls it upward with iTween. Labels are
 * created once and stacked downward, with the running offset kept in currentPosition. That final
 * offset later sets how far PlayAnimation moves the panel. Enabling resets the panel and starts
 * scrolling, disabling stops it, and holding any label pauses the scroll until release. Update
 * hides labels whose world y lies outside -20 to 20.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Credits : MonoBehaviour 
{
	public Transform CreditsParent;
	public float ScrollSpeed = 1;
	public GameObject BiggestTitlePrefab;
	public GameObject BigTitlePrefab;
	public GameObject TitlePrefab;
	public GameObject NormalTextPrefab;
	public GameObject ScrollPanel;
	private List<GameObject> creditsLabels = new List<GameObject>();
	
	bool CreditsSetup = false;
	float currentPosition = 0;
	
	bool creditsInitialized = false;
	
	/// <summary>
	/// Array order is the on-screen order. A substring of each key picks its prefab and spacing in
	/// InitializeCredits.
	/// </summary>
	private static string[] CreditsLocalizationIDs = new string[] {
		"ID_CREDITS_BIG_TITLE", 	"ID_CREDITS_BIG_LABEL",
		"ID_CREDITS_CONTACT_TITLE",	"ID_CREDITS_CONTACT_LABEL",
		"ID_CREDITS_START_TITLE",
		"ID_CREDITS_TITLE_1", 		"ID_CREDITS_LABEL_1", "ID_CREDITS_TEXT_1",
			 									"ID_CREDITS_LABEL_2", "ID_CREDITS_TEXT_2",
		 											"ID_CREDITS_LABEL_3", "ID_CREDITS_TEXT_3",
													"ID_CREDITS_LABEL_4", "ID_CREDITS_TEXT_4",
		"ID_CREDITS_TITLE_2",		"ID_CREDITS_LABEL_5", "ID_CREDITS_TEXT_5",
													"ID_CREDITS_LABEL_6", "ID_CREDITS_TEXT_6",
													"ID_CREDITS_LABEL_7", "ID_CREDITS_TEXT_7",
													"ID_CREDITS_LABEL_8", "ID_CREDITS_TEXT_8",
													"ID_CREDITS_LABEL_9", "ID_CREDITS_TEXT_9",
													"ID_CREDITS_LABEL_10", "ID_CREDITS_TEXT_10",
			 										"ID_CREDITS_LABEL_11", "ID_CREDITS_TEXT_11",
													"ID_CREDITS_LABEL_12", "ID_CREDITS_TEXT_12",
													"ID_CREDITS_LABEL_13", "ID_CREDITS_TEXT_13",
													"ID_CREDITS_LABEL_14", "ID_CREDITS_TEXT_14",
													"ID_CREDITS_LABEL_15", "ID_CREDITS_TEXT_15",
													"ID_CREDITS_LABEL_16", "ID_CREDITS_TEXT_16" };
	
	public void Start () 
	{
		
	}
	
	public void Update()
	{
		if (creditsInitialized == false)
			return;
		foreach (GameObject go in creditsLabels)
		{
			// Only labels near the visible area stay active while the panel scrolls.
			if (go.transform.position.y < -20 || go.transform.position.y > 20)
			{
				go.SetActive(false);
			}
			else
			{
				go.SetActive(true);
			}
		}
	}
    private void OnEnable()
    {
        InitializeCredits();

        // Resetting to the top makes each enabling replay from the start, while the labels are
        // kept from the first setup.
        ScrollPanel.transform.localPosition = Vector3.zero;
        PlayAnimation();
    }
	
	private void OnDisable()
	{
		StopAnimation();
	}
	
	private void onPress(GameObject sender, bool isPressed)
	{
		if (isPressed == true)
		{
			StopAnimation();
		}
		else
		{
			PlayAnimation();
		}
	}
	
	public void InitializeCredits()
    {
		// This guard makes setup run once, so re-enabling adds no duplicate labels and does not
		// push currentPosition further down.
		if (CreditsSetup == false)
		{
			CreditsSetup = true;
	        foreach (string str in CreditsLocalizationIDs)
	        {
	            // BIG_TITLE must be tested before TITLE, and BIG_LABEL before LABEL, because each
	            // longer key also contains the shorter substring. Keys such as ID_CREDITS_TITLE_1
	            // fall to the second branch.
	            if (str.Contains("BIG_TITLE"))
	            {
	                currentPosition += -150;
	                currentPosition = AddCreditsLabel(BiggestTitlePrefab, str, currentPosition);
	                currentPosition += -30;
	            }
	            else if (str.Contains("BIG_LABEL") || str.Contains("TITLE"))
	            {
	                currentPosition += -100;
	                currentPosition = AddCreditsLabel(BigTitlePrefab, str, currentPosition);
	                currentPosition += -60;
	            }
	            else  if (str.Contains("LABEL"))
	            {
	                currentPosition = AddCreditsLabel(TitlePrefab, str, currentPosition);
	                currentPosition += -30;
	            }
	            else if (str.Contains("TEXT"))
	            {
	               currentPosition = AddCreditsLabel(NormalTextPrefab, str, currentPosition);
	               currentPosition += -90;
	            }

	        }

	        creditsInitialized = true;
		}
    }
	
	private float AddCreditsLabel(GameObject prefab, string creditsName, float positionY)
	{
	    GameObject label = NGUITools.AddChild(CreditsParent.gameObject, prefab);
	    label.name = creditsName;
		label.transform.position = new Vector3(0, 0, 0);
	    label.transform.localPosition = new Vector3(0, positionY, 0);

        UILabel uiLabel = label.GetComponent<UILabel>();
        uiLabel.overflowMethod = UILabel.Overflow.ResizeHeight;
        uiLabel.text = Localization.Localize(creditsName);
        uiLabel.spacingX = 7;
		uiLabel.pivot = UIWidget.Pivot.Center;
        // Advances the offset by the printed text height, which ResizeHeight sets from the text
        // just assigned, so the next label starts below this one.
        positionY += -uiLabel.printedSize.y;
        // The collider is taller than the text, 1.5 times for BIG_LABEL keys and 4 times
        // otherwise, so presses near a label still pause the scroll.
        label.GetComponent<BoxCollider>().size = new Vector3(uiLabel.localSize.x,  uiLabel.localSize.y * (creditsName.Contains("BIG_LABEL") ? 1.5f : 4), 1);
		// Every label shares onPress: a press stops the scroll and a release restarts it.
		UIEventListener.Get (label).onPress += new UIEventListener.BoolDelegate(onPress);
		creditsLabels.Add(label);

	    return (positionY);

	}

	private void PlayAnimation()
	{
		Hashtable config = new Hashtable();
		// The target is the negated world y of a point 60 units below the last label in the
		// panel's parent space, so the list scrolls until its end has passed. Using speed makes
		// the duration depend on the list's length, and ignoring time scale keeps the scroll
		// running while the game is paused.
		config["y"] = -ScrollPanel.transform.parent.transform.TransformPoint(new Vector3(0,currentPosition - 60,0)).y;
		config["speed"] = ScrollSpeed;
		config["easetype"]= iTween.EaseType.linear;
		config["ignoretimescale"] = true;
		iTween.MoveTo( ScrollPanel, config );
	}
	
	private void StopAnimation()
	{
		// Stops the tween where it is. PlayAnimation then resumes from the current position toward
		// the same target.
		iTween.Stop(ScrollPanel);
	}
}
