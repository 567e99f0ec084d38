/*
 * Draws the quick-time event meter and its two tap buttons for the player cyclist that the camera
 * follows. Each frame, Update looks for that cyclist's active QTE and fades the panel toward
 * visible or hidden. While a QTE is active, UpdateUIState eases three zone rectangles toward the
 * sizes the QTE wants, places the indicator and colours the buttons. ShowFeedbackLabel shows a
 * localized rating with animations on one button, and Reset hides those effects again. The button
 * handlers pass taps to the QTE found in the last Update and tell GameplayUI.
 */
using UnityEngine;

public class QTEUI : MonoBehaviour
{
    /// <summary>
    /// These are localization keys, and one is picked at random for each feedback. The PERFECT list
    /// is picked by streak length instead.
    /// </summary>
    public static string[] PLAYER_FEEDBACK_MISS_EARLY = {"ID_QTE_FEEDBACK_MISS", "ID_QTE_FEEDBACK_FAIL", "ID_QTE_FEEDBACK_TOO_EARLY"};
    public static string[] PLAYER_FEEDBACK_MISS_LATE = {"ID_QTE_FEEDBACK_MISS", "ID_QTE_FEEDBACK_FAIL", "ID_QTE_FEEDBACK_TOO_LATE"};
    public static string[] PLAYER_FEEDBACK_OK_EARLY = {"ID_QTE_FEEDBACK_OK", "ID_QTE_FEEDBACK_EARLY"};
    public static string[] PLAYER_FEEDBACK_OK_LATE = {"ID_QTE_FEEDBACK_OK", "ID_QTE_FEEDBACK_LATE"};
    public static string[] PLAYER_FEEDBACK_PERFECT = {"ID_QTE_FEEDBACK_PERFECT", "ID_QTE_FEEDBACK_EXCELLENT", "ID_QTE_FEEDBACK_AWESOME", "ID_QTE_FEEDBACK_INCREDIBILE", "ID_QTE_FEEDBACK_MAGNIFICENT"};
    
    public UIPanel QTEPanel;
    public GameObject MainPanel;
    public UIButton LeftButton;
    public UIButton RightButton;
    public UISprite Indicator;
	public UISprite RectangleDefaultArea;
	public UISprite RectangleValidArea;
	public UISprite RectangleBestSpotArea;
    public UISprite RectangleOverlayLeft;
    public UISprite RectangleOverlayRight;
    public GameObject CancelButton;
    public UILabel LeftButtonLabel;
    public Animation LeftButtonAnimation;
    public UISprite LeftButtonGlow;
    public UISprite LeftButtonOuterGlow;
    public Animation LeftButtonScalingOverlay;
    public Animation LeftButtonScalingOuterGlowAnimation;
    public UISprite LeftButtonScalingOverlaySprite;
    public UILabel RightButtonLabel;
	public Animation RightButtonAnimation;
    public UISprite RightButtonGlow;
    public UISprite RightButtonOuterGlow;
    public Animation RightButtonScalingOverlay;
    public Animation RightButtonScalingOuterGlowAnimation;
    public UISprite RightButtonScalingOverlaySprite;
    /// <summary>
    /// These widths are read in Start after the x scale is set to 1. A target width therefore turns
    /// into a scale of target divided by this value.
    /// </summary>
    public float RectangleDefaultAreaDefaultSize;
	public float RectangleValidAreaDefaultSize;
	public float RectangleBestSpotAreaDefaultSize;
    public float IndicatorStartPosition;
    /// <summary>
    /// Rebuilt each Update, so a click handler acts on the QTE found in the most recent frame.
    /// </summary>
    private QTE ActiveQTE;
    /// <summary>
    /// Mirrors whether the last Update found a QTE.
    /// </summary>
    public bool IsActiveQTE;
    
    private void Start()
    {
        // Resetting x scale to 1 gives UpdateUIState a known base for its size-to-scale maths.
        RectangleDefaultArea.transform.localScale = new Vector3( 1, RectangleDefaultArea.transform.localScale.y, RectangleDefaultArea.transform.localScale.z );
        RectangleValidArea.transform.localScale = new Vector3( 1, RectangleValidArea.transform.localScale.y, RectangleValidArea.transform.localScale.z );
        RectangleBestSpotArea.transform.localScale = new Vector3( 1, RectangleBestSpotArea.transform.localScale.y, RectangleBestSpotArea.transform.localScale.z );
        RectangleDefaultAreaDefaultSize = RectangleDefaultArea.localSize.x;
        RectangleValidAreaDefaultSize = RectangleValidArea.localSize.x;
        RectangleBestSpotAreaDefaultSize = RectangleBestSpotArea.localSize.x;
        IndicatorStartPosition = Indicator.transform.localPosition.x;
        
        // PingPong makes the fail overlays pulse back and forth for as long as they are active.
        RectangleOverlayLeft.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
        RectangleOverlayLeft.gameObject.SetActive( false );
        RectangleOverlayRight.GetComponent<Animation>().wrapMode = WrapMode.PingPong;
        RectangleOverlayRight.gameObject.SetActive( false );
        
        // Hidden in the tutorial and in solo time trials. A team time trial still shows it, and so
        // does every mode that isn't a time trial.
        CancelButton.gameObject.SetActive( ( !GameplayController.Instance.IsTimeTrial || GameplayController.Instance.IsTeamTimeTrial ) && !GameplayController.Instance.IsTutorial );
        // Starts at alpha 0, so the panel fades in when the first QTE appears.
        Reset();
    }
    
    /// <summary>
    /// Hides the label, glow and overlay effects that ShowFeedbackLabel turns on, and hides the
    /// panel at once with no fade.
    /// </summary>
    public void Reset()
    {
        LeftButtonLabel.gameObject.SetActive( false );
        RightButtonLabel.gameObject.SetActive( false );
        LeftButtonOuterGlow.gameObject.SetActive( false );
        LeftButtonScalingOverlay.gameObject.SetActive( false );
        LeftButtonScalingOuterGlowAnimation.gameObject.SetActive( false );
        LeftButtonScalingOverlaySprite.gameObject.SetActive( false );
        RightButtonOuterGlow.gameObject.SetActive( false );
        RightButtonScalingOverlay.gameObject.SetActive( false );
        RightButtonScalingOuterGlowAnimation.gameObject.SetActive( false );
        RightButtonScalingOverlaySprite.gameObject.SetActive( false );
        QTEPanel.alpha = 0;
    }
    
    private void Update()
    {
        ActiveQTE = null;
        // Only a player cyclist that has an active QTE and is the camera's followed cyclist
        // counts, and the first match wins.
        foreach( Cyclist cyclist in GameplayController.Instance.PlayerCyclists )
        {
            if( cyclist is CyclistPlayer && ( ( cyclist as CyclistPlayer ).QTE != null ) && ( ( cyclist as CyclistPlayer ).QTE.IsActive ) && GameplayController.Instance.GameCamera.CameraFollowedCyclist != null && cyclist == GameplayController.Instance.GameCamera.CameraFollowedCyclist )
            {
                ActiveQTE = ( cyclist as CyclistPlayer ).QTE;
                break;
            }
        }
        
        
        // Alpha moves by 2 per second, so a full fade takes about half a second at any frame rate.
        // MainPanel stays on until alpha reaches 0, which keeps the fade-out visible after the QTE
        // ends.
        QTEPanel.alpha += ( ( ActiveQTE != null ? 2f : -2f ) * Time.deltaTime );
        MainPanel.gameObject.SetActive( QTEPanel.alpha != 0 );
        
        if( ActiveQTE != null )
        {
            UpdateUIState( ActiveQTE );    
        }
        IsActiveQTE = ActiveQTE != null;
    }
    
    public void UpdateUIState( QTE qte )
    {
		// Each rectangle moves a DeltaTime share of the way from its current width to the QTE's
		// width. For example, with a default of 200, scale 1, target 100 and DeltaTime 0.1, the
		// width becomes 200 - 100 * 0.1 = 190, so the scale becomes 0.95.
		float rectangleDefaultAreaSizeX = ( RectangleDefaultAreaDefaultSize * RectangleDefaultArea.transform.localScale.x + ( qte.RectangleDefaultAreaSize - RectangleDefaultAreaDefaultSize * RectangleDefaultArea.transform.localScale.x ) * qte.DeltaTime );
		RectangleDefaultArea.transform.localScale = new Vector3( rectangleDefaultAreaSizeX / RectangleDefaultAreaDefaultSize, RectangleDefaultArea.transform.localScale.y, RectangleDefaultArea.transform.localScale.z );
		float rectangleValidAreaSizeX = ( RectangleValidAreaDefaultSize * RectangleValidArea.transform.localScale.x + ( qte.RectangleValidAreaSize - RectangleValidAreaDefaultSize * RectangleValidArea.transform.localScale.x ) * qte.DeltaTime );
		RectangleValidArea.transform.localScale = new Vector3( rectangleValidAreaSizeX / RectangleValidAreaDefaultSize, RectangleValidArea.transform.localScale.y, RectangleValidArea.transform.localScale.z );
		float rectangleBestSpotAreaSizeX = ( RectangleBestSpotAreaDefaultSize * RectangleBestSpotArea.transform.localScale.x + ( qte.RectangleBestSpotAreaSize - RectangleBestSpotAreaDefaultSize * RectangleBestSpotArea.transform.localScale.x ) * qte.DeltaTime );
		RectangleBestSpotArea.transform.localScale = new Vector3( rectangleBestSpotAreaSizeX / RectangleBestSpotAreaDefaultSize, RectangleBestSpotArea.transform.localScale.y, RectangleBestSpotArea.transform.localScale.z );
		
        Indicator.transform.localPosition = new Vector3( qte.IndicatorPosition, Indicator.transform.localPosition.y , Indicator.transform.localPosition.z );
		
        // A side blinks only while the fail timer runs and the QTE is not yet ready for the next
        // tap, and only on the side that was last tapped.
        RectangleOverlayLeft.gameObject.SetActive( qte.FailBlinkingTimer > 0 && !qte.IsReadyForNextTap && qte.TappedButton == QTE.ButtonTapped.LEFT );
        RectangleOverlayRight.gameObject.SetActive( qte.FailBlinkingTimer > 0 && !qte.IsReadyForNextTap && qte.TappedButton == QTE.ButtonTapped.RIGHT );
        
        // The default and target colours are both red. The valid colour is green and the warning
        // colour is orange.
        Color defaultColor = new Color( 1, 0, 0 );
        Color target = new Color( 1, 0, 0 );
        Color validColor = new Color( 150f / 255, 1, 0 );
        Color warningColor = new Color( 1, 174f / 255, 0 );
        
        Color leftButtonColor = defaultColor;
        Color rightButtonColor = defaultColor;
        
        if( qte.IsReadyForNextTap )
        {
			// Warns on the side the indicator has drifted to once it leaves the default zone. For
			// example, with a zone size of 200 the limit is 100, so an indicator at -120 turns the
			// left button orange.
			if( Mathf.Abs( Indicator.transform.localPosition.x ) > qte.RectangleDefaultAreaSize / 2.0f )
			{
				if( Indicator.transform.localPosition.x < 0 )
				{
			    	leftButtonColor = warningColor;
				} 
				else 
				{
			    	rightButtonColor = warningColor;
				}
			}
        }
        
        // A validated tap turns the tapped side green, overriding any warning. While waiting after
        // an unvalidated tap, the tapped side turns red.
        if( qte.LastTapValidated )
        { 
            if( qte.TappedButton == QTE.ButtonTapped.LEFT )
            {
                leftButtonColor = validColor;
            }
            else if( qte.TappedButton == QTE.ButtonTapped.RIGHT )
            {
                rightButtonColor = validColor;
            }
        }
        else
        {
            if( !qte.IsReadyForNextTap )
            {   
                if( qte.TappedButton == QTE.ButtonTapped.LEFT )
                {
                    leftButtonColor = target;              
                }
                else if( qte.TappedButton == QTE.ButtonTapped.RIGHT )
                {
                    rightButtonColor = target;               
                }
            }
        }
        
        // Setting the same colour for the default, pressed and hover states keeps the tint steady
        // whatever the pointer does.
        LeftButton.defaultColor = LeftButton.pressed = LeftButton.hover = leftButtonColor;
        RightButton.defaultColor = RightButton.pressed = RightButton.hover = rightButtonColor;
       
       	LeftButtonOuterGlow.color = leftButtonColor;
        LeftButtonScalingOverlaySprite.color = leftButtonColor;
        RightButtonOuterGlow.color = rightButtonColor;
        RightButtonScalingOverlaySprite.color = rightButtonColor;
    }
    
    /// <summary>
    /// A miss gives a red button, an OK gives blue and a perfect gives green. The label gets its
    /// own, softer colour.
    /// </summary>
    public void ShowFeedbackLabel( QTE.QtePlayerFeedbackType type, int straightCount, bool isLeftButton )
    {
        string feedbackString = string.Empty;
        Color feedbackColor = Color.green;
        Color feedbackButtonColor = Color.green;
        
        switch ( type )
        {
            case QTE.QtePlayerFeedbackType.MISS_EARLY:
                feedbackString = PLAYER_FEEDBACK_MISS_EARLY[ Random.Range( 0, PLAYER_FEEDBACK_MISS_EARLY.Length )];
                feedbackColor = new Color( 1, 0.2f, 0.2f );
                feedbackButtonColor = Color.red; 
                break;
            case QTE.QtePlayerFeedbackType.MISS_LATE:
                feedbackString = PLAYER_FEEDBACK_MISS_LATE[ Random.Range( 0, PLAYER_FEEDBACK_MISS_LATE.Length )];
                feedbackColor = new Color( 1, 0.2f, 0.2f );
                feedbackButtonColor = Color.red; 
                break;
            case QTE.QtePlayerFeedbackType.OK_EARLY:
                feedbackString = PLAYER_FEEDBACK_OK_EARLY[ Random.Range( 0, PLAYER_FEEDBACK_OK_EARLY.Length )];
                feedbackColor = new Color( 0.4f, 0.6f, 0.8f );
                feedbackButtonColor = Color.blue; 
                break;
            case QTE.QtePlayerFeedbackType.OK_LATE:
                feedbackString = PLAYER_FEEDBACK_OK_LATE[ Random.Range( 0, PLAYER_FEEDBACK_OK_LATE.Length )];
                feedbackColor = new Color( 0.4f, 0.6f, 0.8f );
                feedbackButtonColor = Color.blue;
                break;
            case QTE.QtePlayerFeedbackType.PERFECT:
            default:
                {
                    // Integer division by 2, capped at the last index. A streak of 0 or 1 gives 0,
                    // 2 or 3 gives 1, and 9 or more gives 4. Feedback types not listed above also
                    // land here.
                    int magnitude = Mathf.Min( ( straightCount / 2 ), ( PLAYER_FEEDBACK_PERFECT.Length - 1 ) );
                    feedbackString = PLAYER_FEEDBACK_PERFECT[ magnitude ];
                    switch ( magnitude )
                    {
                        case 0:
                            feedbackColor = new Color( 0, 0.6f, 0 );
                            break;
                        case 1:
                            feedbackColor = new Color( 0.4f, 0.8f, 0.2f );
                            break;
                        case 2:
                            feedbackColor = new Color( 0.8f, 1, 0.4f );
                            break;
                        case 3:
                            feedbackColor = new Color( 1, 1, 0 );
                            break;
                        case 4:
                            feedbackColor = Color.magenta;
                            break;
                    }
                    feedbackButtonColor = Color.green; 
                    break;
                }
        }
        
        if( isLeftButton )
        {
            // The text is localized, uppercased and ends with "!".
            LeftButtonLabel.text = Localization.Localize( feedbackString ).ToUpper() + "!";
            LeftButtonLabel.color = feedbackColor;
            LeftButtonLabel.gameObject.SetActive( true );
			// Stopping before Play restarts the animation from its start even if it is already
			// running.
			LeftButtonAnimation.Stop();
            LeftButtonAnimation.Play();
            // This also sets disabledColor. The next UpdateUIState call overwrites the default,
            // pressed and hover colours while a QTE is active.
            LeftButton.defaultColor = LeftButton.hover = LeftButton.pressed = LeftButton.disabledColor = feedbackButtonColor;
            LeftButtonOuterGlow.gameObject.SetActive( true );
            LeftButtonOuterGlow.color = feedbackButtonColor;
            LeftButtonScalingOverlay.gameObject.SetActive( true );
            LeftButtonScalingOverlay.Stop();
            LeftButtonScalingOverlay.Play();
            LeftButtonScalingOuterGlowAnimation.gameObject.SetActive( true );
            LeftButtonScalingOuterGlowAnimation.Stop();
            LeftButtonScalingOuterGlowAnimation.Play();
            LeftButtonScalingOverlaySprite.gameObject.SetActive( true );
            LeftButtonScalingOverlaySprite.color = feedbackButtonColor;
        }
        else
        {
            RightButtonLabel.text = Localization.Localize( feedbackString ).ToUpper() + "!";
            RightButtonLabel.color = feedbackColor;
            RightButtonLabel.gameObject.SetActive( true );
			RightButtonAnimation.Stop();
            RightButtonAnimation.Play();
            RightButton.defaultColor = RightButton.hover = RightButton.pressed = RightButton.disabledColor = feedbackButtonColor;
            RightButtonOuterGlow.gameObject.SetActive( true );
            RightButtonOuterGlow.color = feedbackButtonColor;
            RightButtonScalingOverlay.gameObject.SetActive( true );
            RightButtonScalingOverlay.Stop();
            RightButtonScalingOverlay.Play();
            RightButtonScalingOuterGlowAnimation.gameObject.SetActive( true );
            RightButtonScalingOuterGlowAnimation.Stop();
            RightButtonScalingOuterGlowAnimation.Play();
            RightButtonScalingOverlaySprite.gameObject.SetActive( true );
            RightButtonScalingOverlaySprite.color = feedbackButtonColor;
        }
    }
    
    public void LeftButtonClicked()
    {
        // The tap goes only to the QTE from the last Update. GameplayUI is told about the click
        // even when no QTE is active.
        if( ActiveQTE != null )
        {
            ActiveQTE.HandleTap( isLeftButtonPressed: true, leftButtonPressedFromUIHelper: true );
        }
        GameplayUI.Instance.QTEButtonClicked();
    }
    
    public void RightButtonClicked()
    {
        if( ActiveQTE != null )
        {
            ActiveQTE.HandleTap( isLeftButtonPressed: false, leftButtonPressedFromUIHelper: true );
        }
        GameplayUI.Instance.QTEButtonClicked();
    }
    
    public void CancelQTE()
    {
        if( ActiveQTE != null )
        {
        	// Cancelling works only by writing int.MaxValue into the QTE's fails-in-a-row counter.
        	// It does nothing when no QTE is active.
        	ActiveQTE.FailsInARow = int.MaxValue;
        }        
    }
}
