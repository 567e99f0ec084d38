/*
 * Animates a button in two states. While idle, the blue image spins. While highlighted, two stroke
 * rings pulse outward half a period apart. ShowBlue and ShowYellow switch the state, swap the
 * visible image and set up or stop the stroke tweens. Update runs the animation for whichever
 * state is current.
 */
using UnityEngine;

public class BikesPartButton : MonoBehaviour
{
  public UISprite BlueImage;
  public UIPanel YellowImage;

  public UISprite StrokeImage;
  public UISprite StrokeImage2;

  private const float TIMER_STROKE = 2.5f;
  private float _timerStroke;
  private float _timerStroke2;

  private BikesPartButtonState _state;

  void Start ()
  {
  	ShowBlue ();
  }

  void Update ()
  {
    if (_state == BikesPartButtonState.IDLE)
    {
      // Rotating about Vector3.forward by -25 degrees per second turns the image at a steady rate.
      BlueImage.gameObject.transform.Rotate (Vector3.forward * Time.deltaTime * -25);
    }
    else if (_state == BikesPartButtonState.HIGHLIGHTED)
    {
      // Every 2.5 s the ring resets to scale 1 and tweens to 1.4 over 2.4 s.
      _timerStroke -= Time.deltaTime;
      if (_timerStroke < 0)
      {
        _timerStroke += TIMER_STROKE;

        StrokeImage.gameObject.transform.localScale = new Vector3 (1, 1, 1);
        iTween.ScaleTo (StrokeImage.gameObject, new Vector3 (1.4f, 1.4f, 1f), 2.4f);
      }

      // Alpha follows the scale. At scale 1 it is 1, at 1.2 it is 0.52, and at 1.4 it is 0.04, so
      // the ring fades as it grows.
      StrokeImage.alpha = 1f - (StrokeImage.gameObject.transform.localScale.x - 1f) * 2.4f;

      _timerStroke2 -= Time.deltaTime;
      if (_timerStroke2 < 0)
      {
        _timerStroke2 += TIMER_STROKE;

        StrokeImage2.gameObject.transform.localScale = new Vector3 (1, 1, 1);
        iTween.ScaleTo (StrokeImage2.gameObject, new Vector3 (1.4f, 1.4f, 1f), 2.4f);
      }

      StrokeImage2.alpha = 1f - (StrokeImage2.gameObject.transform.localScale.x - 1f) * 2.4f;
    }
  }

  public void ShowBlue ()
  {
    // Calls made while already in the target state return early, so running tweens are not
    // restarted.
    if (_state == BikesPartButtonState.IDLE)
    {
      return;
    }

  	BlueImage.gameObject.SetActive (true);	
  	YellowImage.gameObject.SetActive (false);

    iTween.Stop (StrokeImage.gameObject);
    iTween.Stop (StrokeImage2.gameObject);

    _state = BikesPartButtonState.IDLE;
  }

  public void ShowYellow ()
  {
    if (_state == BikesPartButtonState.HIGHLIGHTED)
    {
      return;
    }

    YellowImage.gameObject.SetActive (true);
    BlueImage.gameObject.SetActive (false);

    // A timer of 0 starts the first ring on the next frame. The second ring waits 1.25 s, which
    // keeps the two pulses evenly spaced.
    _timerStroke = 0;
    StrokeImage.gameObject.transform.localScale = new Vector3 (1, 1, 1);
    StrokeImage.alpha = 0;
    _timerStroke2 = TIMER_STROKE / 2;
    StrokeImage2.gameObject.transform.localScale = new Vector3 (1, 1, 1);
    StrokeImage2.alpha = 0;

    _state = BikesPartButtonState.HIGHLIGHTED;
  }
}
