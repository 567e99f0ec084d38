/*
 * Two button states; IDLE comes first, so it is the default.
 */
using UnityEngine;

public enum BikesPartButtonState{
    IDLE,
    HIGHLIGHTED
}
