/*
 * Static helpers that tutorial handlers use to drive the gameplay UI: showing or closing the info
 * box with localized text, limiting the action wheel to one usable button, and giving offsets
 * measured in road-element widths.
 */
using System;
using UnityEngine;

public static class TutorialHelper {
  /// <summary>
  /// When showing, the title comes from a fixed localization id. "%d", "%s" and "{0}" in the
  /// description all take additionalData and "{1}" takes additionalData2, after spaces in both are
  /// turned into hard spaces. When not showing, the info box is closed and the other arguments are
  /// ignored.
  /// </summary>
  public static void SetInfoBoxMessage(bool showing, string descriptionLocID = null, string buttonLabelLocID = null, string additionalData = "", string additionalData2 = "") {
    if (showing) {
      additionalData = additionalData.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
      additionalData2 = additionalData2.Replace(' ', Globals.GENERIC_TEXT_HARD_SPACE);
      GameplayUI.Instance.InfoBox.AddInfoBoxText(InfoSpeechesPriority.IMPORTANT_INFO_MESSAGE, Localization.Localize("ID_TUTORIAL_INFO_BOX_TITLE"), Localization.Localize(descriptionLocID).Replace("%d", additionalData).Replace("%s", additionalData).Replace("{0}", additionalData).Replace("{1}", additionalData2), buttonLabelLocID, 0.0f);
    } else {
      GameplayUI.Instance.InfoBox.Open(false);
    }
  }

  /// <summary>
  /// enabledAction picks the one button that can be pressed, numbered 1 (sprint) through 8 (fast
  /// pace), and any other value disables them all. Visibility is set separately, so a button can be
  /// visible but disabled.
  /// </summary>
  public static void EnableActionWheel(int enabledAction, bool visibleSprint, bool visibleTeamAttack, bool visibleAttack, bool visibleEat, bool visibleDrink,
      bool visibleSlowPace, bool visibleRideAlong, bool visibleFastPace) {
    GameplayUI.Instance.ActionWheelUI.SprintButton.gameObject.SetActive(visibleSprint);
    GameplayUI.Instance.ActionWheelUI.SprintButton.isEnabled = enabledAction == 1;
    GameplayUI.Instance.ActionWheelUI.TeamAttackButton.gameObject.SetActive(visibleTeamAttack);
    GameplayUI.Instance.ActionWheelUI.TeamAttackButton.isEnabled = enabledAction == 2;
    GameplayUI.Instance.ActionWheelUI.AttackButton.gameObject.SetActive(visibleAttack);
    GameplayUI.Instance.ActionWheelUI.AttackButton.isEnabled = enabledAction == 3;
    GameplayUI.Instance.ActionWheelUI.GelButton.gameObject.SetActive(visibleEat);
    GameplayUI.Instance.ActionWheelUI.GelButton.isEnabled = enabledAction == 4;
    GameplayUI.Instance.ActionWheelUI.WaterButton.gameObject.SetActive(visibleDrink);
    GameplayUI.Instance.ActionWheelUI.WaterButton.isEnabled = enabledAction == 5;
    GameplayUI.Instance.ActionWheelUI.SlowPaceButton.gameObject.SetActive(visibleSlowPace);
    GameplayUI.Instance.ActionWheelUI.SlowPaceButton.isEnabled = enabledAction == 6;
    GameplayUI.Instance.ActionWheelUI.RideAlongButton.gameObject.SetActive(visibleRideAlong);
    GameplayUI.Instance.ActionWheelUI.RideAlongButton.isEnabled = enabledAction == 7;
    GameplayUI.Instance.ActionWheelUI.FastPaceButton.gameObject.SetActive(visibleFastPace);
    GameplayUI.Instance.ActionWheelUI.FastPaceButton.isEnabled = enabledAction == 8;
  }

  /// <summary>
  /// An x offset of 50 road-element widths.
  /// </summary>
  public static Vector2 GetFarAwayPosition() {
    return new Vector2(MapHelpers.RoadElementWidthInSceneValues * 50.0f, 0.0f);
  }

  /// <summary>
  /// An x offset of 8.5 road-element widths.
  /// </summary>
  public static Vector2 GetCloseAlmostOnScreenPosition() {
    return new Vector2(MapHelpers.RoadElementWidthInSceneValues * 8.5f, 0.0f);
  }
}
