/*
 * Splits a coin reward into several flying coins that tween from a source widget to a target
 * widget and credit the player's money as each arrives. PlayAnim clones both widgets under this
 * object and starts PlayCoinAnim, whose tweens call MoveUp or MoveDown on arrival. Each coin's
 * value travels in its GameObject name.
 */
using UnityEngine;
using System.Collections;

public class CoinAnimationInstance : MonoBehaviour
{
	private GameObject endingCoinReference;
	private GameObject endingCoinClone;
	private GameObject startingCoinClone;
	
	private int collectedCoins;
	private int moneyFactor = 50;
	
	public void PlayAnim( GameObject _endingCoinReference, Transform startingCoin, UILabel startingText, int coinAmount, bool isTutorialCoins = false )
	{
		endingCoinReference = _endingCoinReference;
		
		collectedCoins = coinAmount;
		
		startingCoinClone		= Instantiate( startingCoin.gameObject ) as GameObject;
		startingCoinClone.transform.parent   = this.transform;
		startingCoinClone.transform.position = startingCoin.position + (isTutorialCoins ? new Vector3(25,-9,0) : new Vector3(0,0,0));
		startingCoinClone.transform.localScale = startingCoin.localScale;
		startingCoinClone.SetActive(false);
		// Clearing the anchor targets keeps NGUI anchoring from overriding the position just set
		// on the clone.
		RemoveAnchors(startingCoinClone.GetComponent<UIWidget>());
				
		endingCoinClone			= Instantiate( endingCoinReference.gameObject ) as GameObject;
		endingCoinClone.transform.parent     = this.transform;
		endingCoinClone.transform.position   = endingCoinReference.transform.position;
		endingCoinClone.transform.localScale = endingCoinReference.transform.localScale;
		endingCoinClone.transform.Translate(0,0.1f,0);
		RemoveAnchors(endingCoinClone.GetComponent<UIWidget>());
		endingCoinClone.SetActive(false);
		
		Coroutiner.StartCoroutine( PlayCoinAnim(startingCoinClone.transform, startingText, endingCoinClone.transform, coinAmount) );
	}
	
	private IEnumerator PlayCoinAnim( Transform startingCoin, UILabel startingText, Transform endingCoin, int coinAmount )
	{
		// Coin value grows by 50 for every full 500. For 1200 that is (2+1)*50 = 150 per coin, and
		// 1200/150 = 8 coins. Amounts below the value still give one coin.
		moneyFactor = ((coinAmount/500)+1) * 50;
		coinAmount = coinAmount > 0 ? Mathf.Max(1, coinAmount / moneyFactor) : 0;
		for(int i=0; i<coinAmount; ++i)
		{
			// The last coin carries whatever remains, so the credited total equals the original
			// amount. For 1000, five coins of 150 leave 250 for the sixth.
			if(i == coinAmount-1)
			{
				moneyFactor = collectedCoins;
			}
			
			GameObject go			= Instantiate( startingCoin.gameObject ) as GameObject;
			go.name					= moneyFactor.ToString();
			go.transform.parent		= this.transform;
			go.transform.localScale = startingCoin.localScale;
			go.transform.position	= startingCoin.position;
			go.SetActive(true);
			
			collectedCoins -= moneyFactor;
			if(collectedCoins < 0)
			{
				collectedCoins = 0;
			}
			Hashtable config = new Hashtable();
			config["position"]= endingCoin.position;
			config["ignoretimescale"] = false;
			config["time"]    = 0.6f;
			config["easetype"]= iTween.EaseType.linear;
			// Alternating handlers make the target clone blink on and off as coins land.
			config["oncomplete"] = (i%2==0)? "MoveUp":"MoveDown";
			config["oncompleteparams"]  = go;
			config["oncompletetarget"]  = this.gameObject;
			iTween.MoveTo( go, config );
			
			if(startingText != null)
			{
				startingText.text = collectedCoins.ToString();
			}
			
			// Spreads all spawns over about 0.4 seconds, whatever the count.
			yield return new WaitForSeconds( 0.4f/coinAmount );
		}
		// This wait outlasts the 0.6-second tweens before both clones are destroyed.
		yield return new WaitForSeconds( 1.6f );
		
		Destroy( endingCoin.gameObject );
		Destroy( startingCoin.gameObject );
	}
	
	private void MoveUp( GameObject go )
	{
		// Money is added only while the target clone still exists.
		if( endingCoinClone != null )
		{
			endingCoinClone.SetActive(true);
			Singleton<GameDataManager>.Instance.PlayerStateData.Money += int.Parse(go.name);
		}
		Destroy( go );
	}
	
	private void MoveDown( GameObject go )
	{
		if( endingCoinClone != null )
		{
			endingCoinClone.SetActive(false);
			Singleton<GameDataManager>.Instance.PlayerStateData.Money += int.Parse(go.name);
		}
		Destroy( go );
	}
	
	private void RemoveAnchors(UIWidget widget)
	{
		widget.rightAnchor.target   = null;
		widget.bottomAnchor.target  = null;
		widget.topAnchor.target     = null;
		widget.leftAnchor.target    = null;
	}
}
