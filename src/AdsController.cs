/*
 * Plays ads through Unity Ads when a placement is ready, falls back to Chartboost otherwise, and
 * only requests a Chartboost cache when neither can show. Awake publishes the component as
 * Instance and starts Chartboost caching. Rewarded views either unlock a level through a
 * caller-supplied callback or grant three stars. Unity Ads reports each outcome through a per-show
 * result callback. Chartboost reports through the didCompleteRewardedVideo event subscribed in
 * OnEnable, and two flags set before each Chartboost rewarded show tell that one handler which
 * reward to give, if any.
 */
using UnityEngine;
using UnityEngine.Advertisements;

public class AdsController : MonoBehaviour {

    /// <summary>
    /// Assigned in Awake with no duplicate check, so the last AdsController to wake replaces any
    /// earlier one.
    /// </summary>
    public static AdsController Instance;

    /// <summary>
    /// Level passed back to callBack when a rewarded unlock completes; reset to 0 after every Unity
    /// Ads unlock result.
    /// </summary>
    int levelNumber;

    public delegate void Delegate(int index);
    protected Delegate callBack;

    /// <summary>
    /// True only while a Chartboost rewarded video shown for a level unlock is pending, so the
    /// completion handler calls callBack instead of adding stars.
    /// </summary>
    bool chartboostRewardUnlock;
    /// <summary>
    /// Set by ShowAdNoBlock so a completed Chartboost rewarded video grants nothing; cleared after
    /// every completion event.
    /// </summary>
    bool chartboostNoReward;

    void Awake()
    {
        Instance = this;

        //Chartboost config
        ChartboostSDK.Chartboost.setAutoCacheAds(true);
        // Requesting a cache here makes a Chartboost ad likelier to be ready the first time a
        // fallback is needed.
        ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
        ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
    }

    public void ShowAd()
    {
        // When neither source has an ad, nothing is shown on this call and only a Chartboost cache
        // request is made.
        if (Advertisement.IsReady("video"))
        {
            Advertisement.Show("video");
        }
        else
        {
            if (ChartboostSDK.Chartboost.hasInterstitial(ChartboostSDK.CBLocation.Default))
            {
                ChartboostSDK.Chartboost.showInterstitial(ChartboostSDK.CBLocation.Default);
            }
            else
            {
                ChartboostSDK.Chartboost.cacheInterstitial(ChartboostSDK.CBLocation.Default);
            }
        }
    }

    /// <summary>
    /// Shows a rewarded placement but grants nothing: the Unity Ads path passes no result callback,
    /// and the Chartboost path sets chartboostNoReward.
    /// </summary>
    public void ShowAdNoBlock()
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            Advertisement.Show("rewardedVideo");
        }
        else
        {
            if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
            {
                chartboostNoReward = true;
                // Clearing the unlock flag keeps an earlier unlock request from firing callBack
                // for this video.
                chartboostRewardUnlock = false;
                ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
            else
            {
                ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
        }
    }

    public void ShowRewardedAd(int lvlNumber, Delegate myCallBack)
    {
        if (Advertisement.IsReady("rewardedVideo"))
        {
            // levelNumber and callBack are stored before Show because HandleRewardedUnlockResult
            // reads them when the result arrives.
            var options = new ShowOptions { resultCallback = HandleRewardedUnlockResult };
            levelNumber = lvlNumber;
            callBack = myCallBack;
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
            {
                levelNumber = lvlNumber;
                callBack = myCallBack;
                chartboostRewardUnlock = true;
                // The reward comes later in didCompleteRewardedVideo, which reads this flag
                // together with levelNumber and callBack.
                ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
            else
            {
                ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
        }
    }

    public void ShowRewardedAd()
    {
        if(Advertisement.IsReady("rewardedVideo"))
        {
            var options = new ShowOptions { resultCallback = HandleRewardedAddResult };
            Advertisement.Show("rewardedVideo", options);
        }
        else
        {
            if (ChartboostSDK.Chartboost.hasRewardedVideo(ChartboostSDK.CBLocation.Default))
            {
                // With the unlock flag cleared and chartboostNoReward false, the completion
                // handler falls through to the three-star branch.
                chartboostRewardUnlock = false;
                ChartboostSDK.Chartboost.showRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
            else
            {
                ChartboostSDK.Chartboost.cacheRewardedVideo(ChartboostSDK.CBLocation.Default);
            }
        }
    }

    void HandleRewardedUnlockResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                // Only a Finished result runs the callback; Skipped and Failed just log.
                callBack(levelNumber);
                break;

            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;

            case ShowResult.Failed:
                Debug.Log("The ad failed to be shown.");
                break;
        }
        // Reset for every result, so a stale level number is not kept after a skip or failure.
        levelNumber = 0;
    }

    void HandleRewardedAddResult(ShowResult result)
    {
        switch (result)
        {
            case ShowResult.Finished:
                Debug.Log("The ad was successfully shown.");
                StarsScore.Instance.IncreaseStars(3);
                break;

            case ShowResult.Skipped:
                Debug.Log("The ad was skipped before reaching the end.");
                break;

            case ShowResult.Failed:
                Debug.Log("The ad failed to be shown.");
                break;
        }
    }

    /// <summary>
    /// Flags are checked in priority order. After ShowAdNoBlock (NoReward true, Unlock false)
    /// nothing is granted, and after ShowRewardedAd() (both false) three stars are added. Both
    /// flags are cleared afterwards, so the next video starts from the star-granting default.
    /// </summary>
    void didCompleteRewardedVideo(ChartboostSDK.CBLocation location, int reward)
    {
        Debug.Log("Chartboost : Complete RewardedVideo");
        if (chartboostRewardUnlock)
        {
            callBack(levelNumber);
        }
        else if (!chartboostNoReward)
        {
            StarsScore.Instance.IncreaseStars(3);
        }
        chartboostNoReward = false;
        chartboostRewardUnlock = false;
    }

    void didDismissInterstitial(ChartboostSDK.CBLocation location)
    {
        Debug.Log("Chartboost : Dissmiss Interstitial");
    }


    /// <summary>
    /// Subscribing here and unsubscribing in OnDisable keeps Chartboost events from reaching a
    /// disabled or destroyed controller.
    /// </summary>
    void OnEnable()
    {
        //chartboost listeners enable
        ChartboostSDK.Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDismissInterstitial += didDismissInterstitial;

    }

    void OnDisable()
    {
        //chartboost listeners disable
        ChartboostSDK.Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        ChartboostSDK.Chartboost.didDismissInterstitial -= didDismissInterstitial;

    }
}
