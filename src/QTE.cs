using UnityEngine;

// The sprint's tap game of a player's rider: an indicator swings from the middle of a bar to its right side, to its left side
// and back; the player taps the button of the side the indicator is on while it is out of the default (middle) area, best
// at the side itself. Good taps raise the rider's sprint acceleration, misses lower it; three missed taps in a row end the
// sprint (a swing without a tap lowers the acceleration only).
// The sizes and the position are in the UI's pixels (QTEUI draws them); the tap windows narrow as the heartbeat rises.
public class QTE
{
	public enum ButtonTapped
	{
		LEFT,
		RIGHT,
		NONE
	}

	public enum QtePlayerFeedbackType
	{
		MISS_EARLY,
		MISS_LATE,
		OK_EARLY,
		OK_LATE,
		PERFECT
	}

	public const float BAR_SIZE = 300.0f;
	public const float INDICATOR_SPEED = 300.0f;
	public const float INDICATOR_SPEED_BONUS_PER_PERFECT = 0.1f;
	public const float INDICATOR_MAX_SPEED_MULTIPLIER = 2.0f;
	public const float AREA_SIZES_CHANGE_SPEED = 5.0f;
	public const float EASY_HEARTBEAT = 120.0f;
	public const float HARD_HEARTBEAT = 200.0f;
	public const int MAX_FAILS_IN_A_ROW = 3;
	public const float FAIL_BLINKING_TIME = 1.0f;

	public const float SPEED_MODIFIER_DEFAULT = 1.0f;
	public const float SPEED_MODIFIER_MIN = 0.7f;
	public const float SPEED_MODIFIER_MAX = 1.5f;
	public const float SPEED_MODIFIER_PERFECT = 0.1f;
	public const float SPEED_MODIFIER_OK = 0.03f;
	public const float SPEED_MODIFIER_MISS = -0.15f;

	public bool IsActive;
	public float SpeedModifierBonus = SPEED_MODIFIER_DEFAULT;
	public int FullStateCircledCounter;
	public int FailsInARow;

	public float RectangleDefaultAreaSize;
	public float RectangleValidAreaSize;
	public float RectangleBestSpotAreaSize;
	// how far the UI moves its areas toward these sizes this frame
	public float DeltaTime;

	public float IndicatorPosition;
	public float FailBlinkingTimer;
	public bool IsReadyForNextTap;
	public bool LastTapValidated;
	public ButtonTapped TappedButton = ButtonTapped.NONE;

	private CyclistPlayer Cyclist;
	private float IndicatorDirection = 1.0f;
	private int PerfectsInARow;

	public QTE(CyclistPlayer cyclist)
	{
		Cyclist = cyclist;
		UpdateAreaSizes();
	}

	// a new sprint: the indicator starts in the middle, heading right
	public void Reset()
	{
		IsActive = true;
		SpeedModifierBonus = SPEED_MODIFIER_DEFAULT;
		FullStateCircledCounter = 0;
		FailsInARow = 0;
		IndicatorPosition = 0.0f;
		IndicatorDirection = 1.0f;
		FailBlinkingTimer = 0.0f;
		IsReadyForNextTap = true;
		LastTapValidated = false;
		TappedButton = ButtonTapped.NONE;
		PerfectsInARow = 0;
		UpdateAreaSizes();
	}

	public void Update()
	{
		if (!IsActive)
		{
			return;
		}

		if (FailsInARow >= MAX_FAILS_IN_A_ROW || Cyclist.Finished || !(Cyclist.State is CyclistSprintState))
		{
			IsActive = false;
			SpeedModifierBonus = SPEED_MODIFIER_DEFAULT;
			return;
		}

		DeltaTime = Mathf.Clamp01(Time.deltaTime * AREA_SIZES_CHANGE_SPEED);
		FailBlinkingTimer = Mathf.Max(0.0f, FailBlinkingTimer - Time.deltaTime);
		UpdateAreaSizes();

		float previousPosition = IndicatorPosition;
		float speed = INDICATOR_SPEED * Mathf.Min(1.0f + PerfectsInARow * INDICATOR_SPEED_BONUS_PER_PERFECT, INDICATOR_MAX_SPEED_MULTIPLIER);
		IndicatorPosition += IndicatorDirection * speed * Time.deltaTime;

		float side = RectangleValidAreaSize / 2.0f;
		if (Mathf.Abs(IndicatorPosition) >= side)
		{
			// the indicator reached a side and swings back; a full circle ends on the left side
			IndicatorPosition = IndicatorPosition < 0.0f ? -side : side;
			IndicatorDirection = -IndicatorDirection;
			if (IndicatorPosition < 0.0f)
			{
				FullStateCircledCounter++;
			}
			GameplayUI.Instance.QTEReachedSide();
		}

		float defaultAreaEdge = RectangleDefaultAreaSize / 2.0f;
		if (IsReadyForNextTap && Mathf.Abs(previousPosition) >= defaultAreaEdge && Mathf.Abs(IndicatorPosition) < defaultAreaEdge)
		{
			// back in the default area without a tap
			Judge(QtePlayerFeedbackType.MISS_LATE, previousPosition < 0.0f, false, true);
		}

		if ((previousPosition < 0.0f) != (IndicatorPosition < 0.0f))
		{
			// crossing the middle: the other side's tap
			IsReadyForNextTap = true;
			LastTapValidated = false;
			TappedButton = ButtonTapped.NONE;
		}
	}

	public void HandleTap(bool isLeftButtonPressed, bool leftButtonPressedFromUIHelper)
	{
		if (!IsActive || !IsReadyForNextTap)
		{
			return;
		}

		bool headingToSide = (IndicatorDirection < 0.0f) == (IndicatorPosition < 0.0f);
		bool onTappedSide = isLeftButtonPressed == (IndicatorPosition < 0.0f);
		float distance = Mathf.Abs(IndicatorPosition);

		QtePlayerFeedbackType type;
		if (!onTappedSide || distance < RectangleDefaultAreaSize / 2.0f)
		{
			type = headingToSide ? QtePlayerFeedbackType.MISS_EARLY : QtePlayerFeedbackType.MISS_LATE;
		}
		else if (distance >= RectangleBestSpotAreaSize / 2.0f)
		{
			type = QtePlayerFeedbackType.PERFECT;
		}
		else
		{
			type = headingToSide ? QtePlayerFeedbackType.OK_EARLY : QtePlayerFeedbackType.OK_LATE;
		}

		Judge(type, isLeftButtonPressed, true, leftButtonPressedFromUIHelper);
	}

	private void Judge(QtePlayerFeedbackType type, bool isLeftButton, bool tapped, bool showFeedback)
	{
		IsReadyForNextTap = false;
		TappedButton = isLeftButton ? ButtonTapped.LEFT : ButtonTapped.RIGHT;
		LastTapValidated = type != QtePlayerFeedbackType.MISS_EARLY && type != QtePlayerFeedbackType.MISS_LATE;

		float speedModifierChange;
		if (type == QtePlayerFeedbackType.PERFECT)
		{
			PerfectsInARow++;
			speedModifierChange = SPEED_MODIFIER_PERFECT;
		}
		else
		{
			PerfectsInARow = 0;
			speedModifierChange = LastTapValidated ? SPEED_MODIFIER_OK : SPEED_MODIFIER_MISS;
		}
		SpeedModifierBonus = Mathf.Clamp(SpeedModifierBonus + speedModifierChange, SPEED_MODIFIER_MIN, SPEED_MODIFIER_MAX);

		if (LastTapValidated)
		{
			FailsInARow = 0;
		}
		else
		{
			FailsInARow += tapped ? 1 : 0;
			FailBlinkingTimer = FAIL_BLINKING_TIME;
		}

		if (showFeedback)
		{
			GameplayUI.Instance.QTEUI.ShowFeedbackLabel(type, PerfectsInARow, isLeftButton);
		}
	}

	private void UpdateAreaSizes()
	{
		float difficulty = Mathf.Clamp01((Cyclist.Heartbeat - EASY_HEARTBEAT) / (HARD_HEARTBEAT - EASY_HEARTBEAT));
		RectangleValidAreaSize = BAR_SIZE;
		RectangleDefaultAreaSize = BAR_SIZE * Mathf.Lerp(0.5f, 0.75f, difficulty);
		RectangleBestSpotAreaSize = BAR_SIZE * Mathf.Lerp(0.85f, 0.93f, difficulty);
	}
}
