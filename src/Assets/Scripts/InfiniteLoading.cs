/*
 * Loops a three-step fade on WifiSprite, which must have at least three entries. The sprites fade
 * in to full alpha one after another, 0.5 s apart. When the third tween finishes, Animate reverses
 * all three, and the next finish plays them forward again, so the cycle never stops.
 */
using UnityEngine;

public class InfiniteLoading : MonoBehaviour
{
    public GameObject[] WifiSprite;
    private TweenAlpha[] tweens;
    private bool reverse = true;

    private void Start()
    {
        tweens = new TweenAlpha[3];
        tweens[0] = TweenAlpha.Begin( WifiSprite[0], 0.5f, 1f );
        tweens[1] = TweenAlpha.Begin( WifiSprite[1], 0.5f, 1f );
        tweens[1].delay = 0.5f;
        tweens[2] = TweenAlpha.Begin( WifiSprite[2], 0.5f, 1f );
        tweens[2].delay = 1f;
        // The third tween has the longest delay and finishes last, so its finish event is what
        // drives the loop.
        tweens[2].onFinished.Add( new EventDelegate( Animate ) );
    }

    public void Animate()
    {        
        if ( reverse )
        {
            reverse = false;
            tweens[0].PlayReverse();
            tweens[1].PlayReverse();
            tweens[2].PlayReverse();
        }
        else
        {
            reverse = true;
            tweens[0].PlayForward();
            tweens[1].PlayForward();
            tweens[2].PlayForward();
        }
    }
}
