/*
 * Converts between a pixel layout, in which 1536 pixels span 20 scene units, and Unity scene
 * units, and picks a lane a cyclist can move into. GetFreeTrackLane passes the cyclist's current
 * lane and its per-lane blocked counts to ChooseLane. ChooseLane tests candidate lanes in a fixed
 * priority order that depends on the current lane and returns the first one that qualifies.
 */
using UnityEngine;

public static class MapHelpers
{
    /// <summary>
    /// These static initializers call PixelValueToSceneValue: 256 px becomes 256/1536*20, about
    /// 3.33 units, and the height of 1024 px becomes about 13.33 units.
    /// </summary>
    public static float RoadElementWidthInSceneValues = MapHelpers.PixelValueToSceneValue(256f);
    public static float RoadElementHeightInSceneValues = MapHelpers.PixelValueToSceneValue(1024f);
    public static float PixelCoordToSceneCoord(float pixelCoord)
    {
        // Pixel y grows downward from the top while scene y falls, so 768 px ends up 10 units
        // below SCREEN_TOP_POS.
        return Globals.SCREEN_TOP_POS - pixelCoord / 1536f * 20f; 
    }

    public static float PixelValueToSceneValue(float pixelValue)
    {
        return pixelValue / 1536f * 20f;
    }

    public static float SceneValueToPixelValue (float sceneValue)
    {
        // This is the inverse of PixelValueToSceneValue; for example, 10 units gives 768 px.
        return sceneValue * 1536f / 20f;
    }

    public static float GetCameraViewInSceneValue()
    {
        // The view height is fixed at 20 units, so the width scales with the aspect ratio; a
        // 1920x1080 screen gives about 35.6 units.
        return (float) (Screen.width) / (float) (Screen.height) * 20f;
    }

    public static Vector2 GetFreeTrackLane(Cyclist cyclist) 
    {
        int chosenLane = MapHelpers.ChooseLane(
            cyclist.RoadLane,
            cyclist.BlockedRoadLanes);
        // x is the chosen lane, or -1 when ChooseLane finds none. y is read at the cyclist's
        // current lane, not at the chosen lane.
        return new Vector2(
            (float) (chosenLane),
            (float) (cyclist.NotMovableOntoRoadLanes[cyclist.RoadLane]));
    }

    private static int ChooseLane(int currentLane, int[] blockedLanes)
    {
        int freeLane = -1;
        // Lane tests using "< maximumCount" pass only if that lane has fewer blockers than the
        // current lane minus one; for example, 3 blockers here give a limit of 2.
        int maximumCount = blockedLanes[currentLane] >= 1 ? blockedLanes[currentLane] - 1 : 0;

        // linke Sonderspur
        if (currentLane == 8)
        {
            int currentLaneMoving = currentLane;
            int onRoadOnLeftLaneMoving = currentLane + 2;
            int onRoadOnRightLaneMoving = currentLane - 2;
            int leftLaneMoving = currentLane + 1;
            int rightLaneMoving = currentLane - 1;
            // The order is: stay, then two lanes up if that lane and the one between are empty,
            // then the same downward, then the adjacent lanes by count.
            if (blockedLanes[currentLaneMoving] == 0) { freeLane = currentLaneMoving; } 
            else if (blockedLanes[onRoadOnLeftLaneMoving] == 0 && blockedLanes[leftLaneMoving] == 0) { freeLane = onRoadOnLeftLaneMoving; }
            else if (blockedLanes[onRoadOnRightLaneMoving] == 0 && blockedLanes[rightLaneMoving] == 0) { freeLane = onRoadOnRightLaneMoving; }
            else if (blockedLanes[leftLaneMoving] < maximumCount) { freeLane = leftLaneMoving; }
            else if (blockedLanes[rightLaneMoving] < maximumCount) { freeLane = rightLaneMoving; }
        }
        // rechte Sonderspur
        else if (currentLane == 15)
        {
            int onRoadOnRightLaneMoving = currentLane - 2;
            int leftLaneMoving = currentLane - 1;
            int currentLaneMoving = currentLane;

            if (blockedLanes[onRoadOnRightLaneMoving] == 0 && blockedLanes[leftLaneMoving] == 0) { freeLane = onRoadOnRightLaneMoving; }
            else if (blockedLanes[leftLaneMoving] < maximumCount) { freeLane = leftLaneMoving; }
            else if (blockedLanes[currentLaneMoving] < maximumCount) { freeLane = currentLaneMoving; }
        }
        // innere linke Spur
        else if (currentLane == 0)
        {
            int onRoadOnLeftLaneMoving = currentLane + 2;
            int rightLaneMoving = currentLane + 1;
            int currentLaneMoving = currentLane;
            if (blockedLanes[onRoadOnLeftLaneMoving] == 0 && blockedLanes[rightLaneMoving] == 0) { freeLane = onRoadOnLeftLaneMoving; }
            else if (blockedLanes[rightLaneMoving] < maximumCount) { freeLane = rightLaneMoving; }
            else if (blockedLanes[currentLaneMoving] < maximumCount) { freeLane = currentLaneMoving; }
        }
        // restliche Spuren
        else
        {
            // Below lane 8 the chain side is upward and above lane 8 it is downward. Targets are
            // clamped to 0..15, so lane 1's same-side target of -1 becomes 0.
            int onRoadOnChainLaneMoving = Mathf.Max(0, Mathf.Min(currentLane < 8 ? currentLane + 2 : currentLane - 2, 15));
            // Lanes 7 and 9 get chain targets of 9 and 7 (each pair sums to 16), and both are
            // redirected to lane 8.
            onRoadOnChainLaneMoving = onRoadOnChainLaneMoving + currentLane == 16 ? 8 : onRoadOnChainLaneMoving;
            int currentLaneMoving = Mathf.Max(0, Mathf.Min(currentLane, 15));
            int onRoadOnSameLaneMoving = Mathf.Max(0, Mathf.Min(currentLane < 8 ? currentLane - 2 : currentLane + 2, 15));
            int chainLaneMoving = Mathf.Max(0, Mathf.Min(currentLane < 8 ? currentLane + 1 : currentLane - 1, 15));
            int laneMovingWithSpecial = Mathf.Max(0, Mathf.Min(currentLane < 8 ? currentLane - 1 : currentLane + 1, 15));

            // Odd lanes other than 7 and 9 first try the adjacent lanes by count, before the
            // empty-lane checks.
            if ((currentLane % 2 > 0) && (currentLane + 1 != 8) && (currentLane - 1 != 8) && blockedLanes[chainLaneMoving] < maximumCount) { freeLane = chainLaneMoving; }
            else if ((currentLane % 2 > 0) && (currentLane + 1 != 8) && (currentLane - 1 != 8) && blockedLanes[laneMovingWithSpecial] < maximumCount) { freeLane = laneMovingWithSpecial; }
            else if (blockedLanes[onRoadOnChainLaneMoving] == 0 && blockedLanes[chainLaneMoving] == 0) { freeLane = onRoadOnChainLaneMoving; }
            else if (blockedLanes[currentLaneMoving] == 0) { freeLane = currentLaneMoving; }
            else if (blockedLanes[onRoadOnSameLaneMoving] == 0 && blockedLanes[laneMovingWithSpecial] == 0) { freeLane = onRoadOnSameLaneMoving; }
            else if (blockedLanes[chainLaneMoving] < maximumCount) { freeLane = chainLaneMoving; }
            else if (blockedLanes[laneMovingWithSpecial] < maximumCount) { freeLane = laneMovingWithSpecial; }
        }
        // This stays -1 when no candidate matched.
        return freeLane;
    }
}
