/*
 * Opens the app store page through a static Open call on an Android Java class.
 */
using UnityEngine;

public class UniStoreOpener
{
    private const string itunesAppId = "YOUR_ITUNES_APP_ID";

    public static void OpenStore()
    {
        var storeOpener = new AndroidJavaClass("jp.ne.donuts.storeopener.StoreOpener");
        storeOpener.CallStatic("Open");
    }
}
