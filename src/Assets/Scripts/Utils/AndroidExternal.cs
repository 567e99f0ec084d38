/*
 * Uses Unity's Android bridge to call the static Java method RateApp on ExtraUtils, passing
 * Globals.BUNDLE_ID_OR_PACKAGE_NAME.
 */
using UnityEngine;

public static class AndroidExternal
{
    static string packageName = "fr.selrolor.UnityTools";
    private static AndroidJavaClass _ExtraUtils = new AndroidJavaClass(packageName + ".ExtraUtils");

    public static void DisplayRateAppPopup()
    {
        _ExtraUtils.CallStatic("RateApp", Globals.BUNDLE_ID_OR_PACKAGE_NAME);
    }
}
