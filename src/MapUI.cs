using System.Linq;
using UnityEngine;

/// <summary>
/// The map's own pop-ups (area story, stage rewards, pet unlocks) and the pause while an opened
/// blocker hides its point before the head walks on.
/// </summary>
public class MapUI
{
    private const float BlockerHideTime = 0.5f;
    private float m_blockerHideStart;

    public static MapUI Create()
    {
        return new MapUI();
    }

    /// <summary>
    /// On the first stage of a newly opened area, tells that area's story ("MapStory" + area).
    /// </summary>
    public void ShowMapStory()
    {
        if (MapController.Instance.IsAreaFirstStage())
            InGameNoticeManager.Instance.AddNotice(Localization.Get("MapStory" + (MapController.Instance.CurrentMapIndex + 1)), 3f);
    }

    /// <summary>
    /// This client has no rating prompt, so none is shown.
    /// </summary>
    public bool CheckRatePop(int stage)
    {
        return false;
    }

    /// <summary>
    /// A stage reward is granted and flown to the HUD when the head arrives; true when it did.
    /// </summary>
    public bool CheckMapRewardPop(LevelRewards levelRewards)
    {
        if (levelRewards == null || levelRewards.rewards == null)
            return false;
        HudManager.Instance.PlayFlyRewards(levelRewards.rewards, HudManager.Instance.GetHudTransform("RewardFrom"), null, 0.6f);
        return true;
    }

    /// <summary>
    /// Challenges open with the goat pet, whose unlock window already leads to them.
    /// </summary>
    public bool CheckChallengeNoticePop()
    {
        return false;
    }

    /// <summary>
    /// On the idle map, pops UIUnlockPet for a pet whose open stage is reached and not yet owned.
    /// </summary>
    public void CheckPopUpWindow(MapController.MoveFlow flow)
    {
        if (flow != MapController.MoveFlow.None)
            return;
        if (PetManager.Singleton.PetsList.Any(p => p.openStage <= LocalUser.Current.StageAvailableCount && !PetManager.Singleton.MyPets.ContainsKey(p.id)))
            LoginState.Instance.PopUpWindow(UIWindowManager.Singleton.GetUIWindow<UIUnlockPet>());
    }

    public void SetBlockerHidePointStart()
    {
        m_blockerHideStart = Timer.GetSysTimeSinceStartUp();
        var blocker = GameObject.Find("Blocker" + CapsConfig.BlockLevelArray[GlobalVars.CurBlockerIndex]);
        UIToolkits.FindComponent<Transform>(blocker.transform, "Point").gameObject.SetActive(false);
    }

    /// <summary>
    /// True while an opened blocker is hiding; then the blocker shows as passed and the head walk
    /// that UnlockBlocker prepared starts.
    /// </summary>
    public bool UpdateBlocker()
    {
        if (m_blockerHideStart <= 0f)
            return false;
        if (Timer.GetSysTimeSinceStartUp() - m_blockerHideStart < BlockerHideTime)
            return true;
        m_blockerHideStart = 0f;
        MapController.Instance.RefreshBlocker();
        MapController.Instance.SetNewStageMoveStart();
        return false;
    }
}
