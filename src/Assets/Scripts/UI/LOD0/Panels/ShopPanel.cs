/*
 * Logs a shop navigation event for panel 27 with the tour stage parameter and visit count, then
 * hands the in-app product list to ShopList to build the cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopPanel : MonoBehaviour 
{	
	public ShopList ShopList;
	
	public void LoadShop()
	{
		// NAVIGATION FLURRY LOG
		Singleton<FlurryDataHelper>.Instance.PanelVisited(27);
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		parameters = FlurryDataHelper.AddParam(parameters, "stage_tour_ID");
		parameters.Add("stages_played_till_first_time", ""+Singleton<FlurryDataHelper>.Instance.VisitedPanels[27]);
		FlurryPluginManager.LogEvent("nav_shop", parameters);
		// END FLURRY LOG
		
		ShopList.LoadIAP(Singleton<InAppManager>.Instance.GetProductList());
	}
}
