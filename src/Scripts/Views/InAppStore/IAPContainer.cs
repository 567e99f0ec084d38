/*
 * One shop entry: either a store product bought through InAppManager or, when facebookFreeCoin is
 * set, a one-time grant of 10000 coins. SetProduct fills the labels and switches on coin or gold
 * icons. Update swaps the description for a claimed label once the free coins have been taken.
 */
using UnityEngine;
using Prime31;

public class IAPContainer : MonoBehaviour 
{

	public UILabel DescriptionLabel;
	public UILabel PriceLabel;
	public GameObject[] Coins;
	public GameObject[] Golds;
	public UISprite BackgroundSprite;
	
	public GameObject DescriptionSprite;
	
	public UILabel FacebookAmountLabel;
	
	public bool facebookFreeCoin = false;
	
	public IAPItem Product;
	
	// Use this for initialization
	void Start () 
	{
		if (FacebookAmountLabel != null)
		{ 
			FacebookAmountLabel.text = 10000.ToString();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The activeSelf check makes the swap happen only once.
		if (this.facebookFreeCoin && GameDataManager.Instance.PlayerStateData.FreeFacebookCoinsClaimed && DescriptionSprite.activeSelf)
		{
			DescriptionSprite.SetActive(false);
			PriceLabel.gameObject.SetActive(true);
			PriceLabel.text = Localization.instance.Get("ID_CLAIMED");
		}		
	}
	
	public void SetProduct(IAPItem product, int additionalCoins)
	{
		if (product != null)
		{
			Product = product;
			DescriptionLabel.text = product.Name;
			PriceLabel.text = product.Price;
			BackgroundSprite.spriteName = "bg_yello";
			// Values from 0 to Coins.Length - 1 switch on that many coins plus one, so 2 lights
			// Coins[0] to Coins[2]. Larger values light a single gold icon instead, so 5 with four
			// coins lights Golds[1]. Negative values light nothing, and icons that are already on
			// are never switched off.
			if (additionalCoins >= 0 && additionalCoins < Coins.Length)
			{
				for (int i =0; i < additionalCoins + 1; i++)
				{
					this.Coins[i].SetActive(true);	
				}
			}
			if (additionalCoins >= Coins.Length)
			{
				this.Golds[additionalCoins - Coins.Length].SetActive(true);	
			}
		}
	}
	
	public void ProductClicked()
	{
		if (this.facebookFreeCoin)
		{
			if (!GameDataManager.Instance.PlayerStateData.FreeFacebookCoinsClaimed)
			{
				// The claim flag and the 10000 coins are saved before the page is opened, so a
				// second click grants nothing.
				GameDataManager.Instance.PlayerStateData.FreeFacebookCoinsClaimed = true;
				GameDataManager.Instance.PlayerStateData.Money += 10000;
				GameDataManager.Instance.PlayerStateData.SaveDynamicData();
				Application.OpenURL("https://www.facebook.com/YOUR_PAGE_ID");
			}
		}
		else
		{
			InAppManager.Instance.PurchaseProduct(Product);
		}
	}
}
