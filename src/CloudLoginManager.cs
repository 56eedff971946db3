using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;

/// <summary>
/// The player's cloud session. AutoLogin signs in the user of the last session, or else the device's
/// anonymous user (made on first use); RegeisterToLoginWithSocial switches to the user of a social
/// account, or turns the anonymous user into it. Requests answer after a short network delay and fail
/// while the network is unreachable.
/// </summary>
public class CloudLoginManager
{
    private const float RequestDelay = 0.2f;
    public static readonly CloudLoginManager Instance = new CloudLoginManager();
    private Texture2D m_myHeadImg;
    private Dictionary<string, Texture2D> m_heads = new Dictionary<string, Texture2D>();

    public event Action<KiiLoginState> OnLoginStateChange;
    public event Action OnDownloadHead;

    public CloudGameUser CurrentUser { get; private set; }

    public LoginType CurrLoginFlow { get; private set; }

    public KiiLoginState CurrLoginState { get; private set; }

    /// <summary>
    /// The player's social picture; setting it raises OnDownloadHead.
    /// </summary>
    public Texture2D MyHeadImg
    {
        get
        {
            return m_myHeadImg;
        }
        set
        {
            m_myHeadImg = value;
            if (OnDownloadHead != null)
            {
                OnDownloadHead();
            }
        }
    }

    private CloudLoginManager()
    {
        CurrentUser = new CloudGameUser();
    }

    public void AutoLogin()
    {
        CurrLoginFlow = LoginType.Auto;
        ChangeLoginState(KiiLoginState.Logining);
        Request(delegate
        {
            string json = CloudServer.GetUser(DB.GetString("CloudUserId"));
            if (json == null)
            {
                if (!DB.HasKey("CloudDeviceId"))
                {
                    DB.SetString("CloudDeviceId", Guid.NewGuid().ToString("N"));
                }
                string account = "device_" + DB.GetString("CloudDeviceId");
                json = CloudServer.FindAccount(account) ?? CloudServer.CreateUser(account);
            }
            SetUser(JsonConvert.DeserializeObject<CloudGameUser>(json));
            return true;
        }, null, delegate
        {
            ChangeLoginState(KiiLoginState.LoginFailed);
        });
    }

    public void RetryAutoLogin()
    {
        if (CurrLoginState != KiiLoginState.Logining && CurrLoginState != KiiLoginState.LoginSuccess)
        {
            AutoLogin();
        }
    }

    /// <summary>
    /// A known social account becomes the current user and its progress replaces the local one. A new
    /// one takes over the anonymous user (or a new user) with the local progress. The head is stored
    /// later by SaveHeadImg, once the picture loads.
    /// </summary>
    public void RegeisterToLoginWithSocial(string socialId, string nickName, string headUrl, Action sucFunc, Action failedFunc)
    {
        CloudGameUser deviceUser = CurrLoginState == KiiLoginState.LoginSuccess && CurrentUser.UserType != KiiUserType.SocialUser
            ? CurrentUser : null;
        CurrLoginFlow = LoginType.Manual;
        ChangeLoginState(KiiLoginState.Logining);
        Request(delegate
        {
            string json = CloudServer.FindAccount(socialId);
            if (json != null)
            {
                SetUser(JsonConvert.DeserializeObject<CloudGameUser>(json));
                LoadProgress();
                return true;
            }
            CloudGameUser user = deviceUser ?? JsonConvert.DeserializeObject<CloudGameUser>(CloudServer.CreateUser(socialId));
            user.Account = socialId;
            user.UserType = KiiUserType.SocialUser;
            user.DisplayName = nickName;
            SetUser(user);
            UploadUserData();
            return true;
        }, sucFunc, delegate
        {
            ChangeLoginState(KiiLoginState.LoginFailed);
            if (failedFunc != null)
            {
                failedFunc();
            }
        });
    }

    public void LogOut()
    {
        CurrentUser = new CloudGameUser();
        m_myHeadImg = null;
        DB.DeleteKey("CloudUserId");
        ChangeLoginState(KiiLoginState.UnLogin);
    }

    /// <summary>
    /// Saves the local progress with the current user's record; fails at once when not signed in.
    /// </summary>
    public void UploadUserData(Action sucFunc = null, Action failedFunc = null)
    {
        if (CurrLoginState != KiiLoginState.LoginSuccess)
        {
            if (failedFunc != null)
            {
                failedFunc();
            }
            return;
        }
        CurrentUser.AvailabeStage = LocalUser.Current.StageAvailableCount;
        CurrentUser.FinishedStageCount = LocalUser.Current.FinishedStageCount;
        CurrentUser.Stars = LocalUser.Current.StageStars.ToArray();
        CurrentUser.Scores = LocalUser.Current.StageScores.ToArray();
        string json = JsonConvert.SerializeObject(CurrentUser);
        Request(delegate
        {
            CloudServer.SaveUser(json);
            return true;
        }, sucFunc, failedFunc);
    }

    public void RefreshMyPublicData()
    {
        CloudGameUser user = CurrentUser;
        Request(delegate
        {
            string json = CloudServer.GetUser(user.UserId);
            if (json == null)
            {
                return false;
            }
            user.Sentiment = JsonConvert.DeserializeObject<CloudGameUser>(json).Sentiment;
            return true;
        }, null, null);
    }

    public void RefreshFriendsNomination()
    {
        CloudStore.Instance.SyncFriendsDatas();
    }

    /// <summary>
    /// The head to show for a user (null: the current one): a URL, a local head number or empty.
    /// </summary>
    public string GetUserHeadStr(CloudGameUser user)
    {
        return (user ?? CurrentUser).HeadUrl;
    }

    /// <summary>
    /// Makes the platform picture the current user's head once it loads.
    /// </summary>
    public IEnumerator SaveHeadImg(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (string.IsNullOrEmpty(www.error))
        {
            m_heads[url] = www.texture;
            CurrentUser.HeadUrl = url;
            UploadUserData();
        }
    }

    /// <summary>
    /// callback gets the picture only when it loads.
    /// </summary>
    public void DownLoadHead(string url, Action<Texture2D> callback)
    {
        BaseApplication.BaseSingleton.StartCoroutine(LoadHead(url, callback, null));
    }

    public void DownLoadHead(string url, SocialHeadTexture head)
    {
        head.StartLoadingHead();
        BaseApplication.BaseSingleton.StartCoroutine(LoadHead(url, delegate(Texture2D img)
        {
            if (!head.hasDestroyed)
            {
                head.EndLoadingHead(img);
            }
        }, delegate
        {
            if (!head.hasDestroyed)
            {
                head.HideImg();
            }
        }));
    }

    /// <summary>
    /// Loaded pictures are kept by URL, so a head shown again is not downloaded again.
    /// </summary>
    private IEnumerator LoadHead(string url, Action<Texture2D> loaded, Action failed)
    {
        Texture2D img;
        if (!m_heads.TryGetValue(url, out img))
        {
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("[cloud] head " + url + ": " + www.error);
                if (failed != null)
                {
                    failed();
                }
                yield break;
            }
            img = www.texture;
            m_heads[url] = img;
        }
        loaded(img);
    }

    /// <summary>
    /// One request to the cloud server: call runs after the network delay and returns false when the
    /// server refuses; a refusal, a server error or an unreachable network ends in failedFunc.
    /// </summary>
    internal void Request(Func<bool> call, Action sucFunc, Action failedFunc)
    {
        Timer.AddDelayFunc(RequestDelay, delegate
        {
            bool done = false;
            try
            {
                done = Application.internetReachability != NetworkReachability.NotReachable && call();
            }
            catch (Exception e)
            {
                Debug.LogWarning("[cloud] " + e.Message);
            }
            if (done)
            {
                if (sucFunc != null)
                {
                    sucFunc();
                }
            }
            else if (failedFunc != null)
            {
                failedFunc();
            }
        });
    }

    private void SetUser(CloudGameUser user)
    {
        CurrentUser = user;
        DB.SetString("CloudUserId", user.UserId);
        ChangeLoginState(KiiLoginState.LoginSuccess);
        ServerFlag.Instance.Refresh();
        CloudStore.Instance.SyncFriendsDatas();
    }

    /// <summary>
    /// Puts the current user's saved progress into the local save and reloads the local player.
    /// </summary>
    private void LoadProgress()
    {
        if (CurrentUser.AvailabeStage < 1)
        {
            return;
        }
        DB.SetInt("StageAvailableCount", CurrentUser.AvailabeStage);
        DB.SetInt("FinishedStageCount", CurrentUser.FinishedStageCount);
        DB.SetIntArray("StageStars", CurrentUser.Stars);
        DB.SetIntArray("StageScores", CurrentUser.Scores);
        if (CurrentUser.CustomData.ContainsKey("Gold"))
        {
            DB.SetInt("Coins", CurrentUser["Gold"]);
        }
        Match3Application.Singleton.LoadLocalData();
        PaymentManager.GetInstance().ReloadCoins();
    }

    private void ChangeLoginState(KiiLoginState state)
    {
        CurrLoginState = state;
        if (OnLoginStateChange != null)
        {
            OnLoginStateChange(state);
        }
    }
}
