/*
 * A Unity component holds build settings, feature flags, keys and identifiers, set in the
 * Inspector and reached through a static Instance. On Android it reads strings from the app's
 * manifest application meta-data through JNI calls on the current activity. It falls back to the
 * ChannelName field when a key is missing; other platforms get that field or a fixed default.
 * GetSDKName and IsSmsMode both go through GetMetaStringAndroid, and CheckIsSDK compares against
 * GetSDKName.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

public class GameEnviroment : MonoBehaviour
{
    /// <summary>
    /// Assigned in the constructor, so it refers to the most recently constructed instance; the
    /// channel and SDK lookups read ChannelName through it rather than through this.
    /// </summary>
    public static GameEnviroment Instance;

    public int EffectLevel=1;

    public Language CurLanguage;

    public bool UseUnityAds = true;
    public bool UseRewardCode = false;
    public bool UseChallenge = true;

    public string TA_AppId;
    
    public string AppUrl;
    public string FbUrl;
    public string FbAppLink;

    public string RateUrl;
    public string FacebookHeartId;

    public string LibPath = string.Empty;
    public string ProjectPath = string.Empty;

    public bool UseShaderEffects=false;
    public bool OpenDevModeOnMobile;
    public bool DisableRandom;

    public bool BirdFlyAnimation = true;

    public string BuildName;
    public string ServerName;
    public string GA_GameKey;
    public string GA_SecretKey;
    public int AddExtraSteps;

    public bool EnableAsyncOperation = true;

    public bool EnableGA = false;
    public bool EnableTD = false;
    public bool EnableUMeng = false;
    public bool EnableFlurry = false;
    public bool EnableAdjust = false;
    public bool EnableBugly = false;
    public bool EnableRecordInit = false;

    public bool UseSms = false;

    public bool EnableADMob = false;
    public bool TestAD = false;

    public bool FastEnter = false;

    public string BuglyKey;
    public string UMengAppKey;
    public string ChannelName;
    public string Currency = "CNY";

    public List<string> ChannelPaymentIds = new List<string>();

    public bool VictoryFailAnimation = false;

    public bool EnableFreeHeart = false;

    public bool EnableRiddleStage = false;
    public int TestRiddleStage;

    public int TestVersionStageCount;
    public int HideStore = 0;
    public bool PaymentPointUploadToServer = false;

    //开启大板游戏
    public bool OpenBigBlockGame = false;

    public bool useLoginUI = true;
    public bool useComic = true;
    public bool useMiniMap = true;
    public bool OpenGift = true;
    public bool UseSDKQuit = false;

    //皮肤名称
    public string SkinName;

    //当前使用的皮肤
    public SkinName CurSkin;

    //离线方式
    public bool OffLineMode = false;

    public GameEnviroment()
    {
        Instance = this;
    }

    /// <summary>
    /// Strips "ClientProject/Assets" from the data path, e.g. "/work/Game/ClientProject/Assets"
    /// gives ProjectPath "/work/Game/" and LibPath "/work/Game/Libs\". If the path lacks that text,
    /// Replace leaves it unchanged and LibPath ends in "AssetsLibs\".
    /// </summary>
    public void OnValidate()
    {
        string libPath = Application.dataPath.Replace("ClientProject/Assets", string.Empty);
        this.LibPath = libPath + "Libs\\";
        this.ProjectPath = libPath;
    }

    public void OpenMarket()
    {
        // Only Android does anything here, calling the activity's Java method "goToMarket"; the
        // using blocks release both JNI references afterwards.
        if (Application.platform == RuntimePlatform.Android)
        {
            using (var UnityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (var Activity = UnityPlayer.GetStatic<AndroidJavaObject>("currentActivity"))
                {
                    Activity.Call("goToMarket");
                }
            }
        }
    }

    /// <summary>
    /// Order of preference: the "LandeTro_Channel" manifest value on Android, then the ChannelName
    /// field, then "error channel" when a failure occurs and the field is empty.
    /// </summary>
    public string GetChannelName()
    {
        try
        {
            if (Application.platform == RuntimePlatform.Android)
            {
                var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

                var packageName = jo.Call<AndroidJavaObject>("getPackageName");
                var pm = jo.Call<AndroidJavaObject>("getPackageManager");
                var packageNameString = packageName.Call<string>("toString");
                // Passing this flag makes getApplicationInfo fill in the metaData bundle that the
                // next lookup reads.
                int GET_META_DATA = 128;
                var app = pm.Call<AndroidJavaObject>("getApplicationInfo", packageNameString, GET_META_DATA);

                string data = app.Get<AndroidJavaObject>("metaData").Call<string>("getString", "LandeTro_Channel");
                if (string.IsNullOrEmpty(data))
                {
                    return Instance.ChannelName;
                }

                return data;
            }
            else
            {
                return Instance.ChannelName;
            }
        }
        catch
        {
            // Any exception from the JNI chain ends up here, so this method itself does not throw
            // for lookup failures.
            if (string.IsNullOrEmpty(Instance.ChannelName))
            {
                return "error channel";
            }

            return Instance.ChannelName;
        }
    }

    public bool CheckIsSDK(string sdk)
    {
        // GetSDKName returns an empty string on platforms other than Android and iPhone, so any
        // non-empty name compares false there.
        return GetSDKName().Equals(sdk);
    }

    public string GetSDKName()
    {
        // On Android the "sdkName" meta value wins, with ChannelName as the fallback when it is
        // missing or empty. On iPhone the field is used directly.
        if (Application.platform == RuntimePlatform.Android)
        {
            string data;
            data = GetMetaStringAndroid("sdkName");
            if (string.IsNullOrEmpty(data))
            {
                return Instance.ChannelName;
            }
            return data;
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return Instance.ChannelName;
        }

        return string.Empty;
    }

    /// <summary>
    /// True only on Android when the "useSms" meta value is exactly "open". The comparison is
    /// case-sensitive, and a missing value means false.
    /// </summary>
    public bool IsSmsMode()
    {
        if (Application.platform == RuntimePlatform.Android)
        {
            string data;
            data = GetMetaStringAndroid("useSms");
            if (string.IsNullOrEmpty(data))
            {
                return false;
            }
            return data.Equals("open");
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            return false;
        }

        return false;
    }

    /// <summary>
    /// Unlike GetChannelName this has no try/catch, so a JNI failure propagates to GetSDKName and
    /// IsSmsMode. A missing key yields null, which both callers check with IsNullOrEmpty.
    /// </summary>
    public string GetMetaStringAndroid(string key)
    {
        var jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");

        var packageName = jo.Call<AndroidJavaObject>("getPackageName");
        var pm = jo.Call<AndroidJavaObject>("getPackageManager");
        var packageNameString = packageName.Call<string>("toString");
        int GET_META_DATA = 128;
        var app = pm.Call<AndroidJavaObject>("getApplicationInfo", packageNameString, GET_META_DATA);

        string data = app.Get<AndroidJavaObject>("metaData").Call<string>("getString", key);
        return data;
    }
}
