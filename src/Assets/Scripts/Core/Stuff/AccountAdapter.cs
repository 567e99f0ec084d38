/*
 * Declares a sender-plus-arguments delegate type for events carrying AccountEventArgs.
 */
using UnityEngine;

public delegate void AccountEventArgsEventHandler(object sender, AccountEventArgs e);
