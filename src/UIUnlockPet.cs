/*
 * Shows the result of unlocking a pet. Each OnShow asks PetManager to unlock the next normal pet
 * and fills the labels and sprite from that pet's data. The tip panel scales in from TipBtn and
 * scales out and hides from a click on itself. When the window closes it reports the unlock to
 * missions and achievements, and the goat pet also opens the challenge mode.
 */
using UnityEngine;

/// <summary>
/// UI unlock pet.
/// </summary>
public class UIUnlockPet : UIWindow
{
    private UILabel m_msgLabel;
    private UILabel m_petType;

	UILabel m_lockName;
	UILabel m_petTypeDesc;

    private UISprite m_unlockItemImg;

    /// <summary>
    /// Set in OnShow and read again in OnCloseWindow, so closing before any show would dereference
    /// null.
    /// </summary>
    private PetObj m_pet;

    private TweenScale m_lockScale;

	// override  OnCreate
	public override void OnCreate()
    {
        base.OnCreate();

        m_msgLabel = GetChildComponent<UILabel>("MessageLabel");
        m_unlockItemImg = GetChildComponent<UISprite>("UnlockitemImg");
        m_petType = GetChildComponent<UILabel>("PetType");
        m_lockScale = GetChildComponent<TweenScale>("LockedTip");
		m_lockName = GetChildComponent<UILabel>("LockName");
		m_petTypeDesc = GetChildComponent<UILabel>("LockDes");

        AddChildComponentMouseClick("OKBtn", () => { BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(); });
        AddChildComponentMouseClick("CancelBtn", () => { BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(); });

        AddChildComponentMouseClick("TipBtn", () =>
        {
            m_lockScale.gameObject.SetActive(true);
            // Clears a pending hide left by an earlier reverse play, so it cannot deactivate the
            // tip in the middle of this forward play.
            m_lockScale.onFinished.Clear();
            m_lockScale.direction = AnimationOrTween.Direction.Forward;
            m_lockScale.ResetToBeginning();
            m_lockScale.PlayForward();

		});

        AddChildComponentMouseClick("LockedTip", () =>
        {
            m_lockScale.onFinished.Clear();
            // Playing in reverse shrinks the tip back, and the handler set next deactivates it
            // only when the tween ends.
            m_lockScale.PlayReverse();

            // Set replaces the finished handlers instead of adding one, so only this one runs.
            EventDelegate.Set(m_lockScale.onFinished, () => { m_lockScale.gameObject.SetActive(false);});
		});

    }
    
	// override OnShow
	public override void OnShow()
    {
        base.OnShow();
        // Unlocking happens on every show, not at creation, so each opening unlocks another pet.
        m_pet = PetManager.Singleton.UnlockNormalPet();
        if(m_pet.petData.id == PetEnum.Pet_Goat)
        {
            ChallengeManager.RefreshChallengeChance();
        }

        string unlockString,specialString;
        PetManager.Singleton.GetPetSkillDescription(m_pet.petData.id,out unlockString,out specialString);

        m_msgLabel.text = unlockString;
        GetChildComponent<UILabel>("FontTxt").text = Localization.Get("Confirm");
        // The sprite name is built from the pet id, for example "User" plus its integer value, and
        // MakePixelPerfect resizes it to the sprite's native size.
        m_unlockItemImg.spriteName = "User" + m_pet.petData.id.ToInt();
        m_unlockItemImg.MakePixelPerfect();

        // The key is built the same way, "PetType" followed by the type number; the lock tip
        // reuses the resulting text.
        m_petType.text = Localization.Get("PetType" + m_pet.petData.type.ToInt());

		m_lockName.text = m_petType.text;
		m_petTypeDesc.text = Localization.Get("PetTypeDes" + m_pet.petData.type.ToInt());
        GetChildComponent<UILabel>("PetName").text = m_pet.petData.name;

    }
    
	// override OnCloseWindow
	public override void OnCloseWindow()
    {
        base.OnCloseWindow();

        //宠物收集
        MissionManager.Instance.InvokeMission(MissionManager.MissionCase.UnlockPet);
        ArchivementManager.Instance.RefreshArchivement();

        if (m_pet.petData.id == PetEnum.Pet_Goat)
        {
            // Stored in DB and in ChallengeManager, so the challenge stays open after a restart
            // and is also open now.
            DB.SetInt("HasOpenChallenge", 1);
            ChallengeManager.HasOpenChallenge = 1;
            LoginState.Instance.PopChallengeListUI();
        }
    }


}
