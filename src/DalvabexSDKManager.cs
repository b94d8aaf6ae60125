using System;
using UnityEngine;
using GardaTia;

public static class DalvabexSDKManager
{
    public static bool isInitialized;
    public static bool isInitializeSuccess;
    private static Action finishACt;

    public static void InitSDK(Action finishAct)
    {
#if UNITY_EDITOR
        return;
#endif
        finishACt = finishAct;
        Debug.Log("开始初始化mopubsdk");
        DalvabexSdk.getInstance().init(OnSDKInitSuccees, OnSDKInitFail);
    }

    private static void OnSDKInitSuccees(InitSuccessResult result)
    {
        isInitialized = true;
        isInitializeSuccess = true;
        Debug.Log("OnSDKInitSuccess");

        DalvabexSdk.getInstance().loginWithVisitor(null, (LoginSuccessResult s) =>
        {
            Debug.Log("登录成功" + s);
            ShowRealNameUI();
        }, (DalvabexSDKError error) =>
        {
            Debug.Log("登录失败" + error);
            Application.Quit();
        });
    }

    private static void OnSDKInitFail(DalvabexSDKError error)
    {
        Debug.LogError("OnSDKInitFail : " + error);
        isInitializeSuccess = false;
        isInitialized = true;
        Application.Quit();
    }

    private static void ShowRealNameUI()
    {
#if UNITY_EDITOR
        return;
#endif
        if (!isInitialized || !isInitializeSuccess)
        {
            return;
        }

        DalvabexSdk.getInstance().callRealNameUI(false, (s) =>
        {
            Debug.Log("防沉迷认证成功");
            finishACt?.Invoke();
        }, (failed) =>
        {
            Debug.Log("防沉迷认证失败callRealNameUI failed");
            Application.Quit();
        }, (DalvabexSDKError error) =>
        {
            Debug.Log("防沉迷认证失败" + JsonUtility.ToJson(error));
            Application.Quit();
        });
    }

    private static void Logout()
    {
        DalvabexSdk.getInstance().logout(LogoutSuccess, LogoutFail);
    }

    private static void LogoutSuccess(string result)
    {

        Debug.Log("Logout Success");
    }

    private static void LogoutFail(DalvabexSDKError result)
    {
        Debug.Log("Logout fail:" + result);
    }


}
