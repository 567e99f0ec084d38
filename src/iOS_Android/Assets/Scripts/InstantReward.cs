/*
 * Plays the coin reward pop-up. Setup places it level with the HUD coin sprite, offset by the
 * rewarded cyclist's horizontal distance from the camera, and starts a 1.5 s eased move toward the
 * coin counter. Update then runs four timers one after another: the move, a 0.15 s glow scale-up,
 * a 0.15 s scale-down and a 0.3 s fade. Each timer starts the next step when it runs out. The
 * timers use scaled Time.deltaTime. After the fade the object is parked far off-screen, ready for
 * another Setup.
 */
using UnityEngine;

public class InstantReward : MonoBehaviour
{
	public UILabel coinsNumberLabel;
	public UISprite coinsSprite;
	public UISprite coinsSpriteWithGlow;
	
	private int coinsNumber;
	private float timer1 = 0.0f;
	private float timer2 = 0.0f;
	private float timer3 = 0.0f;
	private float timer4 = 0.0f;
	
	public void Setup ( Cyclist cyclistGainingCoins, int gainedCoins, Transform parent, Transform coinsParent)
	{	
		gameObject.transform.parent = parent;
		// Positioned under parent first, then reparented; Unity's parent setter keeps the world
		// position. A cyclist 2 units ahead of the camera starts 153.6 units to the right of the
		// coin sprite.
		gameObject.transform.localPosition = GameplayUI.Instance.CoinSprite.transform.localPosition + new Vector3((cyclistGainingCoins.Position.x - GameplayController.Instance.GameCamera.Position.x)*76.8f, 0.0f, 0.0f);
		gameObject.transform.parent = coinsParent;
		gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1.0f);
		
		coinsSprite.alpha = 1.0f;
		coinsNumberLabel.gameObject.SetActive(true);
		coinsNumberLabel.text = "+" + gainedCoins;
		coinsNumber = gainedCoins;
		
		// The target (170, 151) is in coinsParent's local space, since the tween runs after the
		// reparenting.
		TweenPosition translate = TweenPosition.Begin( gameObject, 1.5f, new Vector3(170, 151.0f, 0.0f) );
		translate.method = UITweener.Method.EaseIn;
		timer1 = 1.5f;
	}
	
	private void Update ()
	{
		if(timer1 > 0.0f)
		{
			timer1 -= Time.deltaTime;
			if (timer1 <= 0.0f) OnTranslateFinish();
		}
		
		if(timer2 > 0.0f)
		{
			timer2 -= Time.deltaTime;
			if (timer2 <= 0.0f) OnScaleUpFinish();
		}
		
		if(timer3 > 0.0f)
		{
			timer3 -= Time.deltaTime;
			if (timer3 <= 0.0f) OnScaleDownFinish();
		}
		
		if(timer4 > 0.0f)
		{
			timer4 -= Time.deltaTime;
			if (timer4 <= 0.0f) OnFadeFinish();
		}
	}
	
	private void OnTranslateFinish()
	{
		// The coin total is handed back to GameplayUI as soon as the move ends, before the glow
		// animation plays.
		GameplayUI.Instance.InstantRewardAnimationFinished(coinsNumber);
		coinsNumberLabel.gameObject.SetActive(false);
		coinsSpriteWithGlow.alpha = 1.0f;
		coinsSprite.alpha = 0.0f;
		coinsSpriteWithGlow.transform.localScale = new Vector3(1.4f, 1.4f, 1.0f);
		
		TweenScale.Begin( coinsSpriteWithGlow.gameObject, 0.15f, new Vector3(2.0f, 2.0f, 1.0f) );
		timer2 = 0.15f;
	}
	
	private void OnScaleUpFinish()
	{
		TweenScale.Begin( coinsSpriteWithGlow.gameObject, 0.15f, new Vector3(1.2f, 1.2f, 1.0f) );
		timer3 = 0.15f;
	}
	
	private void OnScaleDownFinish()
	{
		TweenAlpha.Begin ( coinsSpriteWithGlow.gameObject, 0.3f, 0.0f );
		timer4 = 0.3f;
	}
	
	private void OnFadeFinish()
	{
		coinsSprite.alpha = 1.0f;
		// The object is moved away rather than destroyed, with coinsSprite made visible again so a
		// later Setup can reuse it.
		gameObject.transform.localPosition = new Vector3(20000.0f, 20000.0f, 0.0f);
	}
}
