// Stand-in for the GardaTia sign-in and ad SDK's DalvabexSdk and the types around it (the SDK is not available here);
// see README. Its enums live in src/GardaTia/Dalvabex_SDK.cs. Init, the visitor login and the real-name check
// succeed; a rewarded video is always there and plays at once: started, completed, closed.
using System;
using UnityEngine;

namespace GardaTia
{
    public class DalvabexSdk
    {
        static DalvabexSdk instance;

        static DalvabexSdk()
        {
            Engine.Resetting += () => instance = null;
        }

        DalvabexRewardedVideoListener rewardedVideoListener;
        string visitorId;

        public static DalvabexSdk getInstance()
        {
            return instance ?? (instance = new DalvabexSdk());
        }

        public void init(Action<InitSuccessResult> success, Action<DalvabexSDKError> fail)
        {
            success(new InitSuccessResult());
        }

        public void loginWithVisitor(object options, Action<LoginSuccessResult> success, Action<DalvabexSDKError> fail)
        {
            visitorId = visitorId ?? Guid.NewGuid().ToString("N");
            success(new LoginSuccessResult { userId = visitorId, isVisitor = true });
        }

        public void callRealNameUI(bool forced, Action<DalvabexSDKRealnameStatus> success, Action<DalvabexSDKRealnameStatus> failed, Action<DalvabexSDKError> error)
        {
            success(DalvabexSDKRealnameStatus.DalvabexSDKRealnameStatusVerified);
        }

        public void logout(Action<string> success, Action<DalvabexSDKError> fail)
        {
            visitorId = null;
            success("logout");
        }

        public bool hasRewardedVideo(string gameEntry)
        {
            return true;
        }

        public void showRewardVideoAd(string gameEntry)
        {
            var adInfo = new DalvabexAdInfo { networkType = "stand-in", adUnitId = gameEntry, placementId = gameEntry };
            rewardedVideoListener?.onRewardedVideoStarted(gameEntry, adInfo);
            rewardedVideoListener?.onRewardedVideoCompleted(gameEntry, adInfo);
            rewardedVideoListener?.onRewardedVideoClosed(gameEntry, adInfo);
        }

        public void setRewardedVideoListener(DalvabexRewardedVideoListener listener)
        {
            rewardedVideoListener = listener;
        }
    }

    public interface DalvabexRewardedVideoListener
    {
        void onRewardedVideoStarted(string gameEntry, DalvabexAdInfo adInfo);
        void onRewardedVideoPlaybackError(string gameEntry, int errorCode, string msg);
        void onRewardedVideoClicked(string gameEntry, DalvabexAdInfo adInfo);
        void onRewardedVideoClosed(string gameEntry, DalvabexAdInfo adInfo);
        void onRewardedVideoCompleted(string gameEntry, DalvabexAdInfo adInfo);
    }

    public class DalvabexAdInfo
    {
        public string networkType;
        public string adUnitId;
        public string placementId;
    }

    [Serializable]
    public class DalvabexSDKError
    {
        public int code;
        public string message;

        public override string ToString()
        {
            return code + " " + message;
        }
    }

    public class InitSuccessResult { }

    public class LoginSuccessResult
    {
        public string userId;
        public bool isVisitor;

        public override string ToString()
        {
            return "userId " + userId + (isVisitor ? " (visitor)" : "");
        }
    }
}
