/*
 * Declares the abstract game-play state that other code reaches through the static Instance field.
 * Derived classes supply the pop-up screens and the return to the map, and share the logic-started
 * flag and the loading-frame counter.
 */
using UnityEngine;


public abstract class GameState : State
{
	public static GameState Instance = null;
	protected bool m_bGameLogicStarted;
	protected int m_waitLoadingCount;

	public abstract void PopUpQuitGameUI(bool confirm = true);
	protected abstract void QuitChallenge(bool submitData = true);
	public abstract void QuitGame ();
	public abstract void PopUpGameEndUI ();
	public abstract void PopUpGameEndSpecialUI();
	public abstract void PopUpRetryUI (bool bShowReduceHeart);
	public abstract void PopUpChallengeStageUI(bool refresh = true);
	public abstract void PopUpGetItemUI ();
	public abstract void PopUpStoreUI (UIStore.StoreTab tabindex = UIStore.StoreTab.COIN, bool popsub = true);
	public abstract void PopNoMoreHeart();
	public abstract void BackToMap();

	public GameObject GameArea { get; protected set; }
}
