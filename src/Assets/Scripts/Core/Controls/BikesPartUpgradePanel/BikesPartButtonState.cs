using UnityEngine;
using RestSource;

public enum BikesPartButtonState{
    IDLE,
    HIGHLIGHTED
}
