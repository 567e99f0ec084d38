/*
 * Both static methods have empty bodies and do nothing when called.
 */
using UnityEngine;

public class IOSExternal {
	public static void ClearLocalNotificationsIOS () {
	}

	public static void CancelLocalNotificationsIOS () {
	}
}
