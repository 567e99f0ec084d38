using UnityEngine;

/// <summary>
/// IDLE is listed first, so it is the zero value and what default() yields. Members have no
/// explicit numbers, so inserting one renumbers all that follow.
/// </summary>
public enum BikesUpgradePanelState{
    IDLE,                       //!< Nothing is happening and no dialog is up
    ANIMATING_LINES,            //!< The old line is moving, the new one is growing into its place
    BLINKING_PANEL,             //!< Upgraded part is blinking to confirm upgrade has been performend
    WAITING_CONFIRMATION,       //!< An error occured, waiting for the kid to read it
    WAITING_REAL_PURCHASE,      //!< Waiting confirmation after asking to the platform to perform a real purchase
    WAITING_FULL_UPGRADE,       //!< Waiting confirmation after asking user if he want to buy all missing levels with one-click.
    WAITING_REAL_PURCHASE_FULL_UPGRADE       //!< Waiting confirmation after asking to the platform to perform a real purchase of a full upgrade
}
