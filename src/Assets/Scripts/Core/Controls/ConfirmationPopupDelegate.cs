/*
 * Implementers get one callback saying whether a popup closed with confirmation.
 */
using UnityEngine;


public interface ConfirmationPopupDelegate{
    void popupDismissedWithConfirmation(bool confirmed);

}
