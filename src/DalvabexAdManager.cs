/*
 * Rewarded-ad provider built on the ad SDK's singleton. ShowRewardedAdVideo first records the
 * callback through the base class, then plays a video for one fixed placement if one is ready.
 * Init registers a listener that mutes audio when playback starts, restores it on close or
 * completion, and on completion runs the base reward path and marks the reward as over.
 */
using GardaTia;
using Framework;

public class DalvabexAdManager : AdBase
{
    public override void ShowRewardedAdVideo(System.Action fAct, string reason)
    {
        base.ShowRewardedAdVideo(fAct, reason);

        // When no video is ready, only a hint view is shown; the stored callback stays pending and
        // is never invoked for this request.
        if (DalvabexSdk.getInstance().hasRewardedVideo("RabbitBakery") == true)
        {
            DalvabexSdk.getInstance().showRewardVideoAd("RabbitBakery");
        }
        else
        {
            SingletonDontDestroy<UIManager>.Instance.ShowView<MessageHintUI>("MessageHintUI", "Tips").ShowMessageHint("NOADHINT");
        }

    }

    public override void Init()
    {
        base.Init();

        // Without this registration, completion events never reach ReWardTakeEffect, so Init must
        // run before any ad is shown.
        DalvabexSdk.getInstance().setRewardedVideoListener(new RewardADListener(this));

    }

    public class RewardADListener : DalvabexRewardedVideoListener
    {
        DalvabexAdManager admanager;
        public RewardADListener(DalvabexAdManager admanager)
        {
            this.admanager = admanager;
        }

        public void onRewardedVideoStarted(string gameEntry, DalvabexAdInfo adInfo)
        {
            UnityEngine.Debug.Log("show reward start " + gameEntry + ",network: " + adInfo.networkType
                + ", adUnitId: " + adInfo.adUnitId + ", placementId: " + adInfo.placementId);
            SingletonDontDestroy<AudioManager>.Instance.MuteAllAudioForAd();
        }

        /// <summary>
        /// Playback errors are only logged; audio is not restored here and the callback stays
        /// pending.
        /// </summary>
        public void onRewardedVideoPlaybackError(string gameEntry, int errorCode, string msg)
        {
            UnityEngine.Debug.Log("show reward error " + gameEntry);
        }

        public void onRewardedVideoClicked(string gameEntry, DalvabexAdInfo adInfo)
        {
            UnityEngine.Debug.Log("show reward click " + gameEntry + ",network: " + adInfo.networkType
            + ", adUnitId: " + adInfo.adUnitId + ", placementId: " + adInfo.placementId);
        }

        public void onRewardedVideoClosed(string gameEntry, DalvabexAdInfo adInfo)
        {
            UnityEngine.Debug.Log("show reward close " + gameEntry + ",network: " + adInfo.networkType
                + ", adUnitId: " + adInfo.adUnitId + ", placementId: " + adInfo.placementId);
            SingletonDontDestroy<AudioManager>.Instance.ResumeAllAudioAfterAd();
        }

        public void onRewardedVideoCompleted(string gameEntry, DalvabexAdInfo adInfo)
        {
            UnityEngine.Debug.Log("show reward complete " + gameEntry + ",network: " + adInfo.networkType
                + ", adUnitId: " + adInfo.adUnitId + ", placementId: " + adInfo.placementId);

            // The reward is granted only on completion; closing early just restores audio.
            // isRewardOver is set at once, while the callback itself runs two frames later in the
            // base coroutine.
            admanager.ReWardTakeEffect();
            admanager.isRewardOver = true;
            SingletonDontDestroy<AudioManager>.Instance.ResumeAllAudioAfterAd();
        }
    }
}
