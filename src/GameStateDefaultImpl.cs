/*
 * Runs the in-game screen. OnCreate stores the instance in GameState.Instance, loads the game
 * area, creates the in-game windows and a GameLogic. DoInitState resets everything per stage, and
 * Update counts a few frames before it starts game logic and then forwards every frame to it.
 * Pop-ups go through PopUpWindow, which pauses the game, blurs the board, picks HUD items by
 * window type and attaches FTUE dialogs; ClosePopUpWindow undoes this. Which quit and game-end
 * screens appear depends on GlobalVars.CurAppFlow, and OnBackKey passes the back button to the
 * first matching visible window.
 */
using UnityEngine;
using System;


public class GameStateDefaultImpl : GameState
{
	private UINoMoreHearts m_noMoreHearts;
	/// <summary>
	/// Looked up on the first PopUpStoreUI call and reused afterwards.
	/// </summary>
	private UIStore m_storeUI;

    public GameStateDefaultImpl()
    {
    }
    
	public override void PopUpQuitGameUI(bool confirm = true)
	{
		if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge) {
			// In a challenge, confirm shows a message box. One callback only closes the pop-up;
			// the other closes it and quits with data submitted. confirm false quits at once
			// without submitting. Riddle and normal flows open UIQuitGame, and any other flow does
			// nothing.
			if (confirm) {
				UIMessageBox.MessageMode = UIMessageBox.ButtonMode.LeftOk_RightCancle;
				UIMessageBox.ShowConfirm (Localization.Get ("UIChallengeQuitAlert"), true, () => {
					ClosePopUpWindow ();
				}, () => {
					ClosePopUpWindow ();
					QuitChallenge (true);
				}, Localization.Get ("BackBtn"), Localization.Get ("QuitBtn"), "UIMessageTitle");
			} else {
				QuitChallenge (false);
			}
		} else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Riddle) {
			PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIQuitGame> ());
		}
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
        {
            PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIQuitGame>());
        }
	}

	protected override void QuitChallenge (bool submitData = true)
	{
		// Hides the challenge header, reports the quit, clears the board and drops temporary pet
		// items. The return to the map then runs behind the loading screen, which is hidden once
		// BackToMap returns.
		UIWindowManager.Singleton.GetUIWindow<UIGameChallengeHead> ().HideWindow (true);
		RankManager.Singleton.QuitChallenge (submitData);
		GameLogic.Singleton.ClearGame ();

		GameUserItemManager.Instance.ClearTemporaryPetItem ();
		UILoading.ShowLoading (() => {
			BackToMap ();
			UILoading.HideLoading ();
		});
	}
	
	public override void QuitGame ()
	{
		// Progress is saved before the game is marked failed.
		ActivityManager.Singleton.SaveDailyActivityProgress ();

		GameState.Instance.ClosePopUpWindow(true, false);
		GameLogic.Singleton.SetGameFailReason(TGameFailReason.QuitBySelf);
		GameLogic.Singleton.PlayEndGameAnim (false);
		GameLogic.Singleton.HideUI();
		
		if (GameEnviroment.Instance.EnableGA) {
			// The D3 format pads the stage number to three digits, so stage 7 logs
			// "QuitBySelf:CookyLevel007".
			GameAnalyticsSDK.Wrapper.GA_Wrapper.AddDesignEvent(string.Format("QuitBySelf:CookyLevel{0:D3}", GlobalVars.CurStageNum));
		}		
		
		UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().Mode = UIStageTarget.TargetMode.GameFailed;
		// The target window is shown in failed mode and hidden 0.3 s after its show callback
		// fires.
		UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().ShowWindow(() => {
			Timer.AddDelayFunc(0.3f,  () => {
				UIWindowManager.Singleton.GetUIWindow<UIStageTarget>().HideWindow();
			});
		});

        if (GlobalVars.UseSFX) {
			// Music is paused while the failure sound plays and resumed 2 s later.
			AudioController.PauseMusic (1f);
			AudioController.Play ("GameFailed");
			Timer.AddDelayFunc (2f, () => {
				AudioController.UnpauseMusic (2f);
			});
		}

	}

	public override void PopUpGameEndUI ()
	{
		// Only normal and challenge flows get an end window; other flows show nothing.
		if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Normal)
        {
			PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIGameEnd>());
		}
        else if (GlobalVars.CurAppFlow == TAppFlow.GameMode_Challenge)
        {
			PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIChallengeGameEnd>());
		}
	}
	
	public override void PopUpGameEndSpecialUI()
	{
		PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIGameEndSpecial>());
	}		

	public override void PopUpRetryUI (bool bShowReduceHeart)
	{
		// The heart-loss display is set before the window opens, so it is already set when the
		// window shows.
		if (bShowReduceHeart)
			UIWindowManager.Singleton.GetUIWindow<UIRetry> ().SetShowReduceHeart ();

		PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIRetry> ());
	}

	public override void PopUpChallengeStageUI (bool refresh = true)
	{
		// The animation flag is set before the window opens.
		UIWindowManager.Singleton.GetUIWindow<UIChallengeStage> ().NeedPlayAnim ();
		PopUpWindow (UIWindowManager.Singleton.GetUIWindow<UIChallengeStage> ());
	}
	
    public override void PopUpGetItemUI ()
    {
        PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UIGetItem>());
    }

	public override void PopUpStoreUI (UIStore.StoreTab tabindex = UIStore.StoreTab.COIN, bool popsub = true)
    {
		// When HideStore is 1, a message replaces the store and nothing else happens. Otherwise
		// popsub chooses between a sub-window and a main pop-up.
		if (GameEnviroment.Instance.HideStore == 1) {
			UIMessageBox.Show (Localization.Get ("StoreHided"), true);
			return;
		}

		if (m_storeUI == null) {
        	m_storeUI = UIWindowManager.Singleton.GetUIWindow<UIStore> ();
        }
		m_storeUI.SetTab (tabindex);
		if (!popsub) {
			PopUpWindow (m_storeUI);
		} else {
			PopUpSubWindow (m_storeUI);
		}
    }
	
	public override void PopUpStageInfo ()
    {
        PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIStageInfo>());
    }

    public override void PopNoMoreHeart()
	{
        PopUpSubWindow(UIWindowManager.Singleton.GetUIWindow<UINoMoreHearts>());
	}

	public override void PopUpWindow(UIWindow pWindow)
	{
		UIWindow ftuemask = null;
		// If the current FTUE has a step for this window's prefab, a mask window is shown before
		// the window opens.
		if(FtueManager.Instance!=null&&FtueManager.Instance.CurrentFtue!=null &&
			FtueManager.Instance.CurrentFtue.HasPopWindowFtue(pWindow.prefabName)){
			ftuemask = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFTUEMask", UIWindowManager.Anchor.Center, false, true);
			ftuemask.ShowWindow();
		}
		// When the window has finished showing, any FTUE steps for its prefab open in the
		// UIFTUENew dialog, and that dialog's own show callback hides the mask.
		pWindow.SetShowWindowCallback(()=>{
			if(FtueManager.Instance!=null&&FtueManager.Instance.HasFtue()){
				var ftuelist = FtueManager.Instance.CurrentFtue.GetWindowFtue(pWindow.prefabName);
				if(ftuelist.Count>0){
					FtueManager.Instance.ChangeUIParent(true);
					var dialog = UIWindowManager.Singleton.GetUIWindow<UIFTUENew> ();
					dialog.LoadFtueData(ftuelist);
					dialog.SetShowWindowCallback(()=>{
						ftuemask.HideWindow(true);
					});
					dialog.ShowFTUE();
				}
			}
		});

		base.PopUpWindow(pWindow);
		
		// The game is paused after the base opens the window. Every window except UIGameEnd also
		// blurs the game area.
		GameLogic.Singleton.PauseGame();
		System.Type type = pWindow.GetType();
		if(type!=typeof(UIGameEnd)){
			CameraEffectManager.Singleton.BlurGameArea(true,false,true);
		}
		// The HUD flags are chosen by exact runtime type. UIGetItem, UIGameEnd, UIStore and
		// UIChallengeGameEnd set the first flag; UINoMoreHearts and UIRetry set the second;
		// UINewItem sets the first and fourth; every other window hides all HUD items.
		if (type == typeof(UIGetItem) || type == typeof(UIGameEnd) || type == typeof(UIStore))
		{
			HudManager.Instance.SetShowItem(true, false, false, false,false,false,false);
		}
		else if (type == typeof(UINoMoreHearts) || type == typeof(UIRetry))
		{
			HudManager.Instance.SetShowItem(false, true, false, false,false,false,false);
		}
		else if (type == typeof(UIChallengeGameEnd))
		{
			HudManager.Instance.SetShowItem(true, false, false, false,false,false,false);
		}
		else if (type == typeof(UINewItem))
		{
			HudManager.Instance.SetShowItem(true, false, false, true,false,false,false);
		}
		else
		{
			HudManager.Instance.HideAllItem();
		}
	}

	public override bool ClosePopUpWindow(bool bClose = true, bool bCloseAfterHide = true)
	{
		if(m_popUpWindow!=null){
			System.Type type = m_popUpWindow.GetType();
			// For UIRetry and UIStageInfo the game stays paused and the main menu is not restored;
			// only the blur is removed.
			if (type != typeof(UIRetry) && type != typeof(UIStageInfo))
			{
				HudManager.Instance.JustShowMainMenu();
				GameLogic.Singleton.ResumeGame(true);
			}
			CameraEffectManager.Singleton.BlurGameArea(false, false, false);
			// The lambda uses this local copy, so it reads the window open now, not whatever
			// m_popUpWindow holds when the hide callback runs.
			UIWindow tmpwindow = m_popUpWindow;
			m_popUpWindow.SetHideWindowCallback(() =>
			{
					if(FtueManager.Instance!=null&&FtueManager.Instance.HasFtue()){
						var ftuelist = FtueManager.Instance.CurrentFtue.GetWindowFtue(tmpwindow.prefabName, 1);
						if(ftuelist.Count>0){
							FtueManager.Instance.ChangeUIParent(false);
							var dialog = UIWindowManager.Singleton.GetUIWindow<UIFTUENew> ();
							dialog.LoadFtueData(ftuelist);
							dialog.ShowFTUE();
						}
					}
			});
		}
        // bCloseAfterHide is ignored; the base always receives false.
        return base.ClosePopUpWindow(bClose, false);
    }
    
	public override void OnCreate()
	{
		base.OnCreate();
        // Instance is set after base.OnCreate, and later code reaches this state through it.
        Instance = this;
		GameArea = Match3Application.Singleton.LoadGameArea();
		GameArea.SetActive(true);

		UIWindowManager.Singleton.CreateWindow<UIGameEffect>();
		UIWindowManager.Singleton.CreateWindow<UIGameBottom>();
		UIWindowManager.Singleton.CreateWindow<UIRetry>();
		UIWindowManager.Singleton.CreateWindow<UIQuitGame>();
		// DoInitState, Update and the other methods then reach game logic through
		// GameLogic.Singleton.
		new GameLogic();
	}

	public override void DoInitState()
	{
		base.DoInitState();
		if (FtueManager.Instance != null)
        {
			// FTUE steps are loaded before GameLogic.Init runs.
			FtueManager.Instance.InitFtue();
			FtueManager.Instance.LoadStageFtue(FtueType.Game);	// 载入关卡教程步骤脚本
		}	
		GameLogic.Singleton.Init();
		// Clearing the flag and setting the counter to 0 restart the start-up countdown that
		// Update runs.
		m_bGameLogicStarted = false;

		UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().ShowGameBackground();
		
		m_waitLoadingCount = 0;
		
		CameraEffectManager.Singleton.EndBlurRapid ();
		CapsConfig.Instance.GameSpeed = 1;
        UIWindowManager.Singleton.GetUIWindow<UICloudConnect>().HideWindow(true);
    }

    public override void DoDeInitState()
	{
		base.DoDeInitState();
        
		UIWindowManager.Singleton.GetUIWindow<UIGameBottom>().HideWindow(false);
		UIWindowManager.Singleton.GetUIWindow<UIGameBackground>().HideWindow(false);
		GameLogic.Singleton.ClearGame();
        // Public data is refreshed only when NeedMoveHeadToNextStage is 0. JumpStageNum is reset
        // on every exit.
        if (LocalUser.Current.NeedMoveHeadToNextStage == 0)
            CloudLoginManager.Instance.RefreshMyPublicData();
        GlobalVars.JumpStageNum = 0;
    }

    public override void Update()
	{
		base.Update();
		
		try {
			// After DoInitState the counter reads 1, 2 and 3 on the first three Updates. On the
			// third, 3 > 2 starts the logic, and -1 stops further counting. GameLogic.Update first
			// runs in that same frame.
			if (m_waitLoadingCount > -1)
				m_waitLoadingCount++;
			
			if (!m_bGameLogicStarted && m_waitLoadingCount > 2)
			{
				m_waitLoadingCount = -1;
				HudManager.Instance.HideAllItem(false);
				GameLogic.Singleton.PlayStartEffect();
				m_bGameLogicStarted = true;
				UILoading.HideLoading();
			}
			if (m_bGameLogicStarted)
				GameLogic.Singleton.Update();
		} catch(Exception e) {
			Debug.LogError(e);
		}

	}
	
	public override void FixedUpdate()
	{
		base.FixedUpdate();
		// Physics steps reach game logic only after Update has started it.
		if (m_bGameLogicStarted)  {
			try {
				GameLogic.Singleton.FixedUpdate();
			} catch(Exception e) {
				Debug.LogError(e);
			}
        }
	}

	public override void OnBackKey()
	{
		base.OnBackKey();
		// The back key is ignored while loading, while the button is locked, or while the area tip
		// is pending.
		if (GlobalVars.IsLoading || GlobalVars.LockBackButton || GlobalVars.NeedPlayArearTip == 1)
			return;
		if (UIWindowManager.Singleton.IsVisible<UIMessageBox> ()) {
			UIWindowManager.Singleton.GetUIWindow<UIMessageBox> ().OnBackKey ();
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UINewItem>()){
			UIWindowManager.Singleton.GetUIWindow<UINewItem>().OnBack();
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UIGift>()){
			UIWindowManager.Singleton.GetUIWindow<UIGift>().OnBack();
			return;
		}
		// Next comes the item-use state, which is cancelled. After it, the game-end, free-step,
		// FTUE and stage-target windows take the key and do nothing.
		if (UIWindowManager.Singleton.GetUIWindow<UIGameBottom> ().IsItemShown) {
			UIWindowManager.Singleton.GetUIWindow<UIGameBottom> ().HideUseItemState ();
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UIGameEnd>()){
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UIFreeAddStep>()){
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UIFTUENew>()){
			return;
		}else if(UIWindowManager.Singleton.IsVisible<UIStageTarget>()){
			return;
		}else if(HudManager.Instance.m_bShowMainMenu){
			HudManager.Instance.OnQuitClicked();
			return;
		}
		// A UIGetItem opened some other way than as the current pop-up is hidden before the key is
		// handled further.
		if (UIWindowManager.Singleton.IsVisible<UIGetItem>() && !(GetPopUpWindow() is UIGetItem)) {
			UIWindowManager.Singleton.GetUIWindow<UIGetItem>().HideWindow(true);
		}
		if (UIWindowManager.Singleton.IsVisible<UIChallengeStage>()) {
			UIWindowManager.Singleton.GetUIWindow<UIChallengeStage>().OnBack();
			return;
		} else if (UIWindowManager.Singleton.IsVisible<UIChallengeGameEnd>()) {
			UIWindowManager.Singleton.GetUIWindow<UIChallengeGameEnd>().OnBack();
		}
		if(HudManager.Instance.IsMainMuneShowingExtend){
			PopUpQuitGameUI();
		}
        ClosePopUpWindow();
    }

	public override void BackToMap()
	{
		// Hides the area stages after the global return only when the map reports it is on the
		// area's first stage.
		GlobalVars.BackToMap();
		if (MapController.Instance != null && MapController.Instance.IsAreaFirstStage ())
			MapController.Instance.HideAreaStages ();
	}
}
