/*
 * A profile popup for the current player or another player. ShowDetailsByUserId opens it, then
 * fills it through RefreshUserData, which then calls RefreshPets. For the current user this
 * happens at once; for anyone else it happens after CloudStore returns the record asynchronously.
 * The window keeps the shown user, whether it is the local player, and the pet ids and levels in
 * fields. Pet buttons are cloned from a hidden template, pooled in m_petTranList and reused on
 * every refresh, and their click handlers read those fields at click time. The like button raises
 * the target's public sentiment and records the like locally so it cannot be repeated.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class UIUserInfo : UIWindow
{
    /// <summary>
    /// Template pet button; it is hidden and only cloned, never shown itself.
    /// </summary>
    UnityEngine.Transform m_pet;
    TweenScale m_tipScale;
    UILabel m_userTitle;

    UIButton m_goodJobBtn;
    UIButton m_editBtn;
    UIButton m_chatBtn;

    /// <summary>
    /// Set only when viewing someone else; the chat deep link reads it when clicked.
    /// </summary>
    string m_otherUerId;
    CloudGameUser m_user;

    bool m_isMe;

    /// <summary>
    /// Pool of cloned pet buttons. It only grows, and entries beyond the current pet count are left
    /// hidden.
    /// </summary>
    List<UIButton> m_petTranList = new List<UIButton>();
    /// <summary>
    /// Pet ids and levels, index-aligned with m_petTranList; click handlers read them by index when
    /// clicked.
    /// </summary>
    List<PetEnum> m_petIds = new List<PetEnum>();
    List<int> m_levels = new List<int>();

    override public void OnCreate()
    {
        base.OnCreate();

        m_pet = GetChildComponent<Transform>("Pet1Btn");
        m_pet.gameObject.SetActive(false);

        m_tipScale = GetChildComponent<TweenScale>("LockTip");
        m_userTitle = GetChildComponent<UILabel>("UserTitle");

        m_goodJobBtn = GetChildComponent<UIButton>("GoodJobBtn");
        m_editBtn = GetChildComponent<UIButton>("EditNameBtn");
        m_chatBtn = GetChildComponent<UIButton>("ChatBtn");

        this.AddChildComponentMouseClick("EditNameBtn", delegate() {
            UIWindowManager.Singleton.GetUIWindow<UIChangeName>().ShowChangeNameUI(String.Empty);
        });
        this.AddChildComponentMouseClick("CancelBtn", delegate() {
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
        });
        // Plays the tip backwards and deactivates it when finished. The onFinished set here must
        // be cleared before the tip is played forwards again, or the forward play would also hide
        // it.
        this.AddChildComponentMouseClick("LockTip", delegate() {
            //Hide
            m_tipScale.PlayReverse();
            EventDelegate.Set(m_tipScale.onFinished, delegate(){
                m_tipScale.gameObject.SetActive(false);
            });
        });
        // Liking another player updates three records: the target's public Sentiment through a
        // fetch-and-save callback, the local total, and a local per-user record that CanSentiment
        // later checks.
        this.AddChildComponentMouseClick("GoodJobBtn", delegate() {

            HudManager.Instance.SetShowItem(false,false,false,true,false,false,false);

            CloudStore.Instance.GetOtherUserInfo(m_user.UserId, true, delegate(CloudGameUser userdata) {
                userdata.PublicData.Sentiment ++;
                userdata.PublicData.Save();
            });
            LocalUser.Current.GameStatistics.TotalSentiment ++;
            LocalUser.Current.SaveSentimentRecord(m_user.UserId);

            // Disabled at once, before the praise animation ends, so the like cannot be given
            // twice.
            m_goodJobBtn.isEnabled = false;

            // The HUD items shown above are hidden again, and user data uploaded, only after the
            // praise animation calls back.
            HudManager.Instance.PraiseUser(m_user.UserId, m_goodJobBtn, delegate(){
                HudManager.Instance.HideAllItem(false);
                CloudLoginManager.Instance.UploadUserData();
            });

        });
        // Chat is wired only when the SDK is not wechat and the server flag "OpenWeb" + SDK name
        // equals 1; otherwise the button is hidden for the window's lifetime.
        var sdkName = GameEnviroment.Instance.GetSDKName();
        var openWebFlag = "OpenWeb" + sdkName;
        if (!GameEnviroment.Instance.CheckIsSDK("wechat")
            && ServerFlag.Instance.GetIntFlag(openWebFlag) == 1)
        {
            this.AddChildComponentMouseClick("ChatBtn", delegate() {
                KTPlay.OpenDeepLink("ktplay://chat/message?game_user_id=" + m_otherUerId);
            });
        }
        else
        {
            this.GetChildComponent<Transform>("ChatBtn").gameObject.SetActive(false);

        }

    }


    /// <summary>
    /// Ignored unless the app is on the map or challenge screen. An empty userId, or the logged-in
    /// user's own id, shows the local profile at once. Any other id is fetched from the cloud, and
    /// the loading indicator is cleared in that callback. When not logged in it only retries
    /// auto-login, and the loading indicator set above is not turned off on that path.
    /// </summary>
    public void ShowDetailsByUserId(string userId = "")
    {
        if (GlobalVars.CurAppFlow != TAppFlow.Map && GlobalVars.CurAppFlow != TAppFlow.ChallengeScreen)
        {
            return;
        }
        BaseApplication.BaseSingleton.mCurGameState.PopUpSubWindow(this);

        WindowHelper.LoadingData(this, true);

        CloudGameUser user = null;
        if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
        {
            if (userId == CloudLoginManager.Instance.CurrentUser.UserId || userId == String.Empty)
            {
                //是自己
                var isShowEdit = CloudLoginManager.Instance.CurrentUser.UserType != KiiUserType.SocialUser;
                m_editBtn.gameObject.SetActive(isShowEdit);
                m_goodJobBtn.gameObject.SetActive(false);
                user = CloudLoginManager.Instance.CurrentUser;
                RefreshUserData(user);
                WindowHelper.LoadingData(this, false);
            }
            else
            {
                //是别人

                m_editBtn.gameObject.SetActive(false);
                // Hidden until RefreshUserData decides, from CanSentiment, whether a like is still
                // allowed.
                m_goodJobBtn.gameObject.SetActive(false);
                    CloudStore.Instance.GetOtherUserInfo(userId, isReadPublicData: false, userAction: delegate(CloudGameUser u)
                    {
                        user = u;
                        RefreshUserData(user);
                        WindowHelper.LoadingData(this, false);
                    });
            }
        }
        else
        {
            CloudLoginManager.Instance.RetryAutoLogin();
        }
    }

    /// <summary>
    /// Caches the user so OnShow can redraw it, works out m_isMe by comparing ids with the
    /// logged-in user, sets button visibility, fills the stats labels and head image, then rebuilds
    /// the pets. It must run before RefreshPets, which branches on m_isMe.
    /// </summary>
    void RefreshUserData(CloudGameUser user)
    {
        m_user = user;
        m_isMe = user.UserId.Equals(CloudLoginManager.Instance.CurrentUser.UserId);
        m_goodJobBtn.gameObject.SetActive(!m_isMe);
        // Chat stays hidden for one's own profile, when logged out, or when the button has no
        // UIEventListener component.
        m_chatBtn.gameObject.SetActive(!m_isMe && CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess && m_chatBtn.GetComponent<UIEventListener>() != null);


        m_goodJobBtn.isEnabled = LocalUser.Current.CanSentiment(user.UserId);

        if (!m_isMe)
        {
            m_otherUerId = user.UserId;
        }

        var userdata = GetChildComponent<Transform>("UserData");

        UIToolkits.FindComponent<UILabel>(userdata, "UserName").text = user.DisplayName;
        UIToolkits.FindComponent<UILabel>(userdata, "UserID").text = "ID:" + user.NumberId;
        // Stars holds per-stage values; their sum is the total shown.
        UIToolkits.FindComponent<UILabel>(userdata, "StartNum").text = user.Stars.Sum().ToString();
        UIToolkits.FindComponent<UILabel>(userdata, "StageNum").text = user.AvailabeStage.ToString();
        UIToolkits.FindComponent<UILabel>(userdata, "ReputationNum").text = user.ChallengeReputation.ToString();
        UIToolkits.FindComponent<UILabel>(userdata, "PetPointNum").text = user.ChallengeFriendPoint.ToString();
        UIToolkits.FindComponent<UILabel>(userdata, "UserPraise").text = "获得赞:" + user.Sentiment.ToString();


        var headTexture = UIToolkits.FindComponent<SocialHeadTexture>(userdata, "SocialHead");
        headTexture.TryDisplayHead(CloudLoginManager.Instance.GetUserHeadStr(user));

        RefreshPets(user);
    }


    /// <summary>
    /// Builds the pet id and level lists, then lays out pooled buttons. For another user, Pets is
    /// read as "id,level" pairs: "3,5,7,2" gives ids 3 and 7 with levels 5 and 2, and an odd
    /// trailing entry is dropped by Length / 2. PetInChallenge is a comma list of ids whose buttons
    /// get the "SelectUser2" frame. For the local player, every pet in PetsList except those with
    /// openStage 9999 is listed, and pets not in MyPets get level 0.
    /// </summary>
    void RefreshPets(CloudGameUser user)
    {
        var petStr = String.Empty;
        var petInChallengeStr = String.Empty;
        List<PetEnum> petIds = new List<PetEnum>();
        m_levels.Clear();
        List<PetEnum> challengePetIds = new List<PetEnum>();
        if (!m_isMe)
        {
            petStr = user.Pets ?? String.Empty;
            petInChallengeStr = user.PetInChallenge ?? String.Empty;
            //给的最新数据
            var pets = petStr.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < pets.Length / 2; i++)
            {
                var petId = System.Convert.ToInt32(pets[i*2]);
                var petLevel = System.Convert.ToInt32(pets[i*2+1]);
                petIds.Add((PetEnum)petId);
                m_levels.Add(petLevel);
            }

            if (!String.IsNullOrEmpty(petInChallengeStr))
            {
                pets = petInChallengeStr.Split(new string[]{","}, StringSplitOptions.RemoveEmptyEntries);
                for (int i = 0; i < pets.Length; i++)
                {
                    challengePetIds.Add((PetEnum)pets[i].ToInt());
                }

            }

            m_userTitle.text = "他的店员";
        }
        else
        {
            
            foreach (var pet in PetManager.Singleton.PetsList.Where(p => p.openStage != 9999))
            {
                petIds.Add(pet.id);
                if (PetManager.Singleton.MyPets.ContainsKey(pet.id))
                {
                    m_levels.Add(PetManager.Singleton.MyPets[pet.id].level);
                }
                else
                {
                    m_levels.Add(0);
                }
            }
            m_userTitle.text = "我的店员";

        }
        // The list is replaced, not mutated, and m_levels was refilled above. Existing click
        // handlers therefore see the new data through their captured index.
        m_petIds = petIds;


        // Hide every pooled button first; only the first petIds.Count buttons are re-shown below.
        foreach (var pet in m_petTranList)
        {
            pet.gameObject.SetActive(false);
        }

        for (int i = 0; i < petIds.Count; i++)
        {
            UIButton btn = null;
            var petid = petIds[i];
            // New buttons are cloned only when the pool is too small. The handler is attached once
            // per clone and captures tmpIndex, a per-iteration copy, so each button keeps its own
            // slot.
            if (i >= m_petTranList.Count)
            {
                btn = UIToolkits.Instantiate(m_pet.gameObject).GetComponent<UIButton>();
                m_petTranList.Add(btn);
                var tmpIndex = i;
                UIToolkits.AddChildComponentMouseClick(btn.gameObject, delegate() {
                    int petLevel = m_levels[tmpIndex];
                    var clickedPetId = m_petIds[tmpIndex];
                    var data = PetManager.Singleton.GetPetData(clickedPetId);
                    if (m_isMe)
                    {

                        // A non-null pet object means the pet is unlocked, so the pet list opens.
                        // Otherwise the lock tip shows the unlock stage.
                        var pet = PetManager.Singleton.GetPetObj(clickedPetId);
                        if (pet != null) // unlocked already, show pet list ui
                        {
                            UIWindowManager.Singleton.GetUIWindow<UIPetList>().ShowPetList(clickedPetId);
                        }
                        else
                        {
                            m_tipScale.gameObject.SetActive(true);
                            // The tip is moved onto the clicked button and raised 65 local units.
                            // onFinished is cleared so the forward play does not run the hide
                            // callback left by a previous LockTip click.
                            m_tipScale.transform.position = UIButton.current.gameObject.transform.position;
                            m_tipScale.transform.LocalPositionY(m_tipScale.transform.localPosition.y + 65);
                            m_tipScale.onFinished.Clear();
                            m_tipScale.direction = AnimationOrTween.Direction.Forward;
                            m_tipScale.ResetToBeginning();
                            m_tipScale.PlayForward();
                            UIToolkits.FindComponent<UILabel>(m_tipScale.transform, "PetName").text = data.name;
                            UIToolkits.FindComponent<UILabel>(m_tipScale.transform, "UnLockInfo").text =
                                "通过第" + data.openStage + "关解锁店员";
                        }

                    } 
                    else
                    {
                        // Another user's pet always shows its skill text for the stored level,
                        // whether or not that level is 0.
                        string unlockString;
                        string specialString;
                        PetManager.Singleton.GetPetSkillDescription(clickedPetId, petLevel, out unlockString,
                            out specialString);
                        m_tipScale.gameObject.SetActive(true);
                        m_tipScale.transform.position = UIButton.current.gameObject.transform.position;
                        m_tipScale.transform.LocalPositionY(m_tipScale.transform.localPosition.y + 65);
                        m_tipScale.onFinished.Clear();
                        m_tipScale.direction = AnimationOrTween.Direction.Forward;
                        m_tipScale.ResetToBeginning();
                        m_tipScale.PlayForward();
                        UIToolkits.FindComponent<UILabel>(m_tipScale.transform, "PetName").text = "Lv" + petLevel + "  " + data.name;
                        UIToolkits.FindComponent<UILabel>(m_tipScale.transform, "UnLockInfo").text = unlockString;
                    }
                });
            }
            else
            {
                btn = m_petTranList[i];
            }

            int petLv = m_levels[i];
            btn.gameObject.SetActive(true);
            // Grid of four per row, 115 units apart horizontally and 150 vertically: index 5 is
            // column 1, row 1, so it sits at template x + 115 and y − 150.
            btn.transform.localPosition = new UnityEngine.Vector3(m_pet.localPosition.x + (i % 4) * 115 , m_pet.localPosition.y - 150 * (i / 4));
            var icon = UIToolkits.FindComponent<UISprite>(btn.transform, "PetIcon");
            var lv = UIToolkits.FindComponent<UILabel>(btn.transform, "PetLevel");
            var lvstr = UIToolkits.FindComponent<UILabel>(btn.transform, "PetLevel1");

            lv.gameObject.SetActive(false);
            lvstr.gameObject.SetActive(false);
            btn.normalSprite = "SelectUser3";
            icon.spriteName = "User" + petIds[i].ToInt();
            icon.gameObject.SetActive(true);

            // Level above 0 shows the level labels. Level 0 shows the locked sprite with no icon
            // only for the local player; another user's level-0 pet keeps its icon and default
            // frame.
            if (petLv > 0)
            {
                lv.gameObject.SetActive(true);
                lvstr.gameObject.SetActive(true);
                lv.text = m_levels[i].ToString();

                if (challengePetIds.Contains(petid))
                {
                    btn.normalSprite = "SelectUser2";
                }
            }
            else if (m_isMe)
            {
                btn.normalSprite = "UserUnLock";
                icon.gameObject.SetActive(false);
            }

        }

    }

    public override void OnShow()
    {
        base.OnShow();
        // Redraws the last user on reopen, so the like button and stats reflect changes made
        // since.
        if (m_user != null)
        {
            RefreshUserData(m_user);
        }

    }

    public override void OnHide()
    {
        base.OnHide();
    }

    public void OnBack()
    {
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true);
    }

}
