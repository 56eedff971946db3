/*
 * Developer panel for editing progress and jumping into stages. OnCreate binds each button to a
 * handler that reads its UIInput field, acts on it and then clears the field: resetting stage
 * progress, loading a stage directly, adding coins or pet points, or toggling the first-time
 * tutorial flag. The stage-jump handlers disable this window's colliders; OnShow enables them
 * again and syncs the tutorial toggle sprite with GlobalVars.UseFTUE. OnHide starts the map
 * tutorial when that flag is on.
 */
using System;
using UnityEngine;

public class UIDevelopControl : UIWindow
{
    public UIDevelopControl()
    {
    }

    public override void OnCreate()
    {
        base.OnCreate();
        // Sets progress so the entered stage is the next one to play. With 200 total stages, input
        // 10 gives FinishedStageCount 9 and StageAvailableCount 10. Input 500 clamps to 200
        // finished and 200 available, since no stage remains after the last.
        this.AddChildComponentMouseClick("OKBtn4", () => {
            UIInput input = this.GetChildComponent<UIInput>("StageTxt1");
            if (!string.IsNullOrEmpty(input.value))
            {
                int stage = TypeExtend.ToInt(input.value) - 1;
                LocalUser.Current.FinishedStageCount = Math.Min(CapsConfig.TotalStageCount, stage);
                if (LocalUser.Current.FinishedStageCount != CapsConfig.TotalStageCount)
                {
                    LocalUser.Current.StageAvailableCount = LocalUser.Current.FinishedStageCount + 1;
                }
                else
                {
                    LocalUser.Current.StageAvailableCount = LocalUser.Current.FinishedStageCount;
                }
                // stage is reused to hold the stage the map moves to after the reset.
                stage = LocalUser.Current.StageAvailableCount;
                // Finished stages get 99999 points and three stars, and all later ones are zeroed.
                // For example, 9 finished fills indexes 0 to 8.
                for (int i = 0; i < CapsConfig.TotalStageCount; i++)
                {
                    if (i >= LocalUser.Current.FinishedStageCount)
                    {
                        LocalUser.Current.StageScores[i] = 0;
                        LocalUser.Current.StageStars[i] = 0;
                    }
                    else
                    {
                        LocalUser.Current.StageScores[i] = 99999;
                        LocalUser.Current.StageStars[i] = 3;
                    }
                }
                // Progress is written to DB first; then the tutorial markers and the cloud copy
                // are brought in line. Custom cloud data is cleared before the upload.
                DB.SetIntArray("StageScores", LocalUser.Current.StageScores);
                DB.SetIntArray("StageStars", LocalUser.Current.StageStars);
                DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);
                DB.SetInt("FinishedStageCount", LocalUser.Current.FinishedStageCount);
                GlobalVars.CurStageNum = LocalUser.Current.StageAvailableCount;
                FtueManager.Instance.SetFtueFinishedStage(FtueType.Game, LocalUser.Current.FinishedStageCount);
                FtueManager.Instance.SetFtueFinishedStage(FtueType.Map, LocalUser.Current.FinishedStageCount);
                CloudLoginManager.Instance.CurrentUser.ClearCustomerData(false);
                CloudLoginManager.Instance.UploadUserData(null, null);
                // The area index is taken for the new next stage before achievements refresh and
                // the map moves there.
                int mapAreaIndex = MapController.Instance.GetMapAreaIndex(stage);
                ArchivementManager.Instance.RefreshArchivement();
                MapController.Instance.ChangeMapArea(mapAreaIndex, true);
                MapController.Instance.MoveToStage(stage, null);
                input.value = string.Empty;
                LoginState.Instance.ClosePopUpWindow(true, false);
            }
        });
        this.AddChildComponentMouseClick("OKBtn1", () => {
            UIInput input = this.GetChildComponent<UIInput>("StageTxt");
            if (!string.IsNullOrEmpty(input.value))
            {
                GlobalVars.JumpStageNum = TypeExtend.ToInt(input.value);
                // An entered 0 only closes the popup.
                if (GlobalVars.JumpStageNum == 0)
                {
                    LoginState.Instance.ClosePopUpWindow(true, false);
                }
                else
                {
                    // Stage data is loaded before the loading screen, so it is in place when the
                    // loading callback changes state and calls GlobalVars.EnterGame.
                    GlobalVars.CurStageData = new StageData();
                    GlobalVars.CurStageData.LoadStageData(GlobalVars.JumpStageNum, false);
                    GlobalVars.UsingItem = PurchasedItem.None;
                    BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(false, false);
                    // Colliders are turned off to block further clicks during the transition.
                    // OnShow turns them back on.
                    this.EnableColliders(false);
                    AudioController.StopMusic(1f);
                    HudManager.Instance.HideAllItem(false);
                    // After loading, state 1 is entered on the next frame and the camera blur is
                    // ended.
                    UILoading.ShowLoading(() => {
                        BaseApplication.BaseSingleton.ChangeStateNextFrame(1);
                        CameraEffectManager.Singleton.EndBlurRapid();
                        GlobalVars.EnterGame();
                    }, 0f, null);
                    GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
                    input.value = string.Empty;
                }
            }
        });
        this.AddChildComponentMouseClick("OKBtn5", () => {
            // Same path as OKBtn1, but with a fixed JumpStageNum of 9999 and no input field.
            GlobalVars.JumpStageNum = 9999;
            GlobalVars.CurStageData = new StageData();
            GlobalVars.CurStageData.LoadStageData(GlobalVars.JumpStageNum, false);
            GlobalVars.UsingItem = PurchasedItem.None;
            BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(false, false);
            this.EnableColliders(false);
            AudioController.StopMusic(1f);
            HudManager.Instance.HideAllItem(false);
            UILoading.ShowLoading(() => {
                BaseApplication.BaseSingleton.ChangeStateNextFrame(1);
                CameraEffectManager.Singleton.EndBlurRapid();
                GlobalVars.EnterGame();
            }, 0f, null);
            GlobalVars.CurAppFlow = TAppFlow.GameMode_Normal;
        });
        this.AddChildComponentMouseClick("OKBtn2", () => {
            UIInput input = this.GetChildComponent<UIInput>("GoldTxt");
            if (!string.IsNullOrEmpty(input.value))
            {
                // Non-empty input is converted with TypeExtend.ToInt and credited as coins. No
                // analytics are sent here.
                PaymentManager.GetInstance().AddCoins(TypeExtend.ToInt(input.value), true);
                input.value = string.Empty;
            }
        });
        this.AddChildComponentMouseClick("OKBtn3", () => {
            UIInput input = this.GetChildComponent<UIInput>("PetPointTxt");
            if (!string.IsNullOrEmpty(input.value))
            {
                PetManager.Singleton.AddPetPoint(TypeExtend.ToInt(input.value));
                input.value = string.Empty;
            }
        });
        this.AddChildComponentMouseClick("FtueOpen", () => {
            // The sprite shows the new flag value. OnShow sets it the same way when the window
            // opens.
            GlobalVars.UseFTUE = !GlobalVars.UseFTUE;
            if (GlobalVars.UseFTUE)
            {
                this.GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Open";
            }
            else
            {
                this.GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Close";
            }
        });
    }

    public override void OnHide()
    {
        base.OnHide();
        // Closing the panel with the tutorial on starts the map tutorial.
        if (GlobalVars.UseFTUE)
        {
            MapController.Instance.StartMapFtue();
        }
    }

    public override void OnShow()
    {
        base.OnShow();
        this.EnableColliders(true);
        if (GlobalVars.UseFTUE)
        {
            this.GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Open";
        }
        else
        {
            this.GetChildComponent<UIButton>("FtueOpen").normalSprite = "Radio_Close";
        }
    }
}
