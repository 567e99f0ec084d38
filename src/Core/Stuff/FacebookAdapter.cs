/*
 * Declares a sender-plus-arguments delegate type for events carrying GetApplicationsEventArgs.
 */
using UnityEngine;

public delegate void GetApplicationsEventHandler(object sender, GetApplicationsEventArgs e);
