using UnityEngine;

public class ExtraSDK
{
    AndroidJavaObject context;
    AndroidJavaObject marketSdk;

    /// <summary>
    /// Android only: AndroidJavaClass fails on other platforms.
    /// </summary>
    public void InitSDK()
    {
        AndroidJavaClass jc2 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        context = jc2.GetStatic<AndroidJavaObject>("currentActivity");

        AndroidJavaClass jc = new AndroidJavaClass("com.superera.market.SupereraMarketSDK");
        marketSdk = jc.CallStatic<AndroidJavaObject>("getInstance");

        AndroidJavaClass jc1 = new AndroidJavaClass("com.superera.market.SupereraMarketSDK");
        AndroidJavaObject sdk = jc1.CallStatic<AndroidJavaObject>("getInstance");
        AndroidJavaClass jc3 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc3.GetStatic<AndroidJavaObject>("currentActivity");

        sdk.Call("init", jo, "userActionSetID", "YOUR_USER_ACTION_SET_ID", "ksAppId", "appName", "appSecretKey", false, true);
        // The attribution plugin starts right after the market SDK.
        invokeAttributeSdk();
    }
    public void invokeAttributeSdk()
    {
        AndroidJavaClass jc = new AndroidJavaClass("com.superera.plugin.AttributeUnityPlugin");
        AndroidJavaClass jc3 = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc3.GetStatic<AndroidJavaObject>("currentActivity");
        jc.CallStatic("attribute", jo, true, true);
    }

    /// <summary>
    /// Forwards resume and pause to the market SDK; InitSDK must run first, or marketSdk is null.
    /// </summary>
    public void Login()
    {
        marketSdk.Call("onResume", context);
    }
    public void Logout()
    {
        marketSdk.Call("onPause", context);
    }



}
