/*
 * Opens one of three fixed external web pages: each public method plays the menu-select sound,
 * then passes its stored address to Application.OpenURL.
 */
using UnityEngine;

public class PartnersPanel : MonoBehaviour
{
	private string AsoUrl = "http://www.letour.fr/us/";
	private string FestinaUrl = "http://www.festina.com/";
	private string EurosportUrl = "https://play.google.com/store/apps/details?id=com.eurosport.player&hl=en";

	public void VisitAsoSite()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		Application.OpenURL(AsoUrl);
	}

	public void VisitFestinaSite()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);

		Application.OpenURL(FestinaUrl);
	}

	public void VisitEurosportSite()
	{
		Singleton<SoundManager>.Instance.PlaySound("MENU_SELECT", false);
		
		Application.OpenURL(EurosportUrl);
	}
}
