/*
 * Calls into an Android market SDK through Unity's Java bridge. InitSDK fetches the current Unity
 * activity and the SDK singleton and stores both, initializes the SDK with fixed string arguments,
 * then makes the plugin's static attribute call. Login and Logout only forward onResume and
 * onPause with the stored activity, so they need InitSDK to have run first.
 */
using UnityEngine;

public class ExtraSDK
{
    AndroidJavaObject context;
    AndroidJavaObject marketSdk;

    public void InitSDK()
    {
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        context = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass marketSdkClass = new AndroidJavaClass("com.superera.market.SupereraMarketSDK");
        marketSdk = marketSdkClass.CallStatic<AndroidJavaObject>("getInstance");

        AndroidJavaClass sdkClass = new AndroidJavaClass("com.superera.market.SupereraMarketSDK");
        AndroidJavaObject sdk = sdkClass.CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaClass playerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = playerClass.GetStatic<AndroidJavaObject>("currentActivity");

        // The init call receives a freshly fetched activity reference, read from the same static
        // field as the stored context.
        sdk.Call("init", jo, "userActionSetID", "YOUR_USER_ACTION_SET_ID", "ksAppId", "appName", "appSecretKey", false, true);
        invokeAttributeSdk();
    }
    public void invokeAttributeSdk()
    {
        AndroidJavaClass attributePluginClass = new AndroidJavaClass("com.superera.plugin.AttributeUnityPlugin");
        AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity");
        attributePluginClass.CallStatic("attribute", jo, true, true);
    }

    public void Login()
    {
        marketSdk.Call("onResume", context);
    }
    public void Logout()
    {
        marketSdk.Call("onPause", context);
    }



}
