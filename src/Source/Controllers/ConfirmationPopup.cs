/*
 * A single shared modal dialog. Start registers the component in the static Instance and hides it.
 * Show or ShowError fills the labels, picks which buttons appear, stores a callback and then
 * reveals the dialog. Each button handler hides the dialog and then reports the answer to the
 * stored delegate: true for yes or OK, false for no.
 */
using UnityEngine;

public class ConfirmationPopup : MonoBehaviour
{
	public static ConfirmationPopup Instance;

	public UILabel LabelTitle;
	public UILabel LabelMsg;
	public GameObject ConfirmationButtons;
	public UILabel ConfirmButtonLabel;
	public UILabel CancelButtonLabel;
	public GameObject OkButton;

	private ConfirmationPopupDelegate _delegate;

	// Use this for initialization
	void Start() 
	{
        Instance = this;
        // The dialog is hidden at startup, and GetComponent below still finds the panel on the
        // inactive object; only Show or ShowError make it visible.
        gameObject.SetActive(false);

        gameObject.GetComponent<UIPanel>().alpha = 1.0f;
    }

    void OnDestroy()
    {
        Instance = null;
    }

	public void Show(string title, string message,
		ConfirmationPopupDelegate callbackTarget = null,
		bool showOkButton = false,
		string confirmButtonLabelOverride = null,
		string cancelButtonLabelOverride = null)
    {
		// The yes/no pair and the single OK button are mutually exclusive, so exactly one set is
		// visible.
		ConfirmationButtons.SetActive(!showOkButton);
		OkButton.SetActive(showOkButton);

		_delegate = callbackTarget;

    	LabelTitle.text = title;
    	LabelMsg.text = message;
    	// A null override falls back to the localized default label; any non-null override is used
    	// as given.
    	ConfirmButtonLabel.text = confirmButtonLabelOverride != null ? confirmButtonLabelOverride : Localization.Localize("ID_YES");
		CancelButtonLabel.text = cancelButtonLabelOverride != null ? cancelButtonLabelOverride : Localization.Localize("ID_NO");

        gameObject.SetActive(true);
    }

	public void ShowError(string title, string message, ConfirmationPopupDelegate callbackTarget = null)
	{
        FlurryPluginManager.LogEvent("nav_no_network");

		ConfirmationButtons.SetActive(false);
		OkButton.SetActive(true);

		_delegate = callbackTarget;

		LabelTitle.text = title;
		LabelMsg.text = message;

		gameObject.SetActive(true);
	}

	public void YesBtnPressed(GameObject button)
    {
		// Hiding before the callback means a delegate that calls Show again from its callback
		// leaves the dialog visible.
		gameObject.SetActive(false);

		if (_delegate != null)
		{
			_delegate.popupDismissedWithConfirmation(true);
		}
	}

	public void NoBtnPressed(GameObject button)
    {
         Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		gameObject.SetActive(false);

		if (_delegate != null)
		{
			_delegate.popupDismissedWithConfirmation(false);
		}
    }

	public void OkButtonPressed()
    {
		gameObject.SetActive(false);

		if (_delegate != null)
		{
			_delegate.popupDismissedWithConfirmation(true);
		}
	}
}
