/*
 * Spawns one CoinAnimationInstance per PlayAnim call under this object, and hands it the fixed
 * endingCoin target along with the starting coin, label and amount. Instance is set in Awake, so
 * other scripts' Start methods and click handlers can reach it.
 */
using UnityEngine;

public class CoinAnimation : MonoBehaviour
{
    public static CoinAnimation Instance;
    public GameObject endingCoin;
    public GameObject CoinAnimationInstancePrefab;

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        Instance = null;
    }

    public void PlayAnim(Transform startingCoin, UILabel startingText, int coinAmount, bool isTutorialCoins = false)
    {
        CoinAnimationInstance instance = (Instantiate(this.CoinAnimationInstancePrefab) as GameObject).GetComponent<CoinAnimationInstance>();
        instance.transform.parent = this.transform;
        // World origin and unit scale are set before the instance starts animating.
        instance.transform.position = Vector3.zero;
        instance.transform.localScale = Vector3.one;

        instance.PlayAnim(this.endingCoin, startingCoin, startingText, coinAmount, isTutorialCoins);
    }
}
