/*
 * Adapts the map controller to this map's art: it places the player head with fixed offsets and
 * picks each stage marker's sprite from its star count and difficulty. It also plays a burst
 * effect when a stage is revealed and switches gate sprites by blocker state. The burst effect is
 * copied per map area in OnChangeMapArea, which must run before PlayStageDisplayEffect can use it.
 */
using System;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class FruitMixMapController : MapController
{
    private GameObject m_stageBrokeEffect; 
    /// <summary>
    /// These head offsets are also used by PlayStageDisplayEffect, where HeadXOffset shifts the
    /// burst effect.
    /// </summary>
    public override void OnInit()
    {
        base.OnInit();
        HeadYOffset = 5;
        HeadZOffset = 6;
        HeadXOffset = 2.2f;
    }
    public override void OnHeadMoveToStage()
    {
        base.OnHeadMoveToStage();
    }
    public override void RefreshStageSprites(int stageNum, Transform stageTrans)
    {
        base.RefreshStageSprites(stageNum, stageTrans);
        var point = UIToolkits.FindComponent<MeshAtlas>(stageTrans, "Point");
        var star = UIToolkits.FindComponent<MeshAtlas>(stageTrans, "Star");
        // Stage numbers start at 1, so star counts are indexed from stageNum - 1. Example: stage 5
        // with 2 stars that is listed in HardStages gets "MapPointStar2_hard".
        int starNum = LocalUser.Current.StageStars[stageNum - 1];
        if (CapsConfig.HardStages.Count(p=>p.StageNum==stageNum) > 0)
            point.spriteName = "MapPointStar" + starNum + "_hard";
        else
            point.spriteName = "MapPointStar" + starNum;
    }
    /// <summary>
    /// Moves the area's burst effect to the head target, offsets it by HeadXOffset in x and 3 in y,
    /// resets its scale and plays it. After 0.5 s it plays the sound, refreshes the stage and shows
    /// the stage help.
    /// </summary>
    protected override void PlayStageDisplayEffect(int stage)
    {
        base.PlayStageDisplayEffect(stage);
        m_stageBrokeEffect.transform.position = moveTo.position;
        m_stageBrokeEffect.transform.LocalPositionX(m_stageBrokeEffect.transform.localPosition.x +HeadXOffset);
        m_stageBrokeEffect.transform.LocalPositionY(m_stageBrokeEffect.transform.localPosition.y + 3);
        m_stageBrokeEffect.transform.localScale = new Vector3(1, 1, 1);
        m_stageBrokeEffect.gameObject.SetActive(true);
        m_stageBrokeEffect.GetComponent<ParticleSystem>().Play();
        Timer.AddDelayFunc(0.5f, () =>
        {
            AudioController.Play("BoardOut");
            RefreshStage(stage);
            SetStageHelp(true);
        });
    }
    public override void OnChangeMapArea(int index)
    {
        // Each area change makes a fresh copy of the area's "ArriveStageEffect", kept hidden until
        // a stage is revealed; the copy of the area before is destroyed.
        if (m_stageBrokeEffect != null)
            UnityEngine.Object.Destroy(m_stageBrokeEffect);
        m_stageBrokeEffect = UnityEngine.Object.Instantiate(UIToolkits.FindComponent<Transform>(m_map3DObj.transform, "ArriveStageEffect").gameObject);
        m_stageBrokeEffect.SetActive(false);
    }
    /// <summary>
    /// Closes the current popup, then shows a centered "UIFlash" window.
    /// </summary>
    public override void OpenBlock()
    {
        base.OpenBlock();
        BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
        var win = UIWindowManager.Singleton.CreateWindow<UIWindow>("UIFlash", UIWindowManager.Anchor.Center, false, true);
        win.ShowWindow();
    }
    /// <summary>
    /// UnReached hides both gate sprites. Passed shows the area's "Blocker&lt;n&gt;Passed" sprite and
    /// hides the gate itself. Available shows only the gate's point.
    /// </summary>
    protected override void RefreshCurrentBlocker(Transform blocktrans, int blockStage, BlockerState state)
    {
        base.RefreshCurrentBlocker(blocktrans, blockStage, state);
        Transform passed = null;
        Transform notPassed = null;
        notPassed = UIToolkits.FindComponent<Transform>(blocktrans, "Point");
        // The passed sprite is found by stage number in the current map area, not under the gate
        // transform.
        passed = UIToolkits.FindComponent<Transform>(m_curMapAreaObj.transform, "Blocker" + blockStage + "Passed");
        if (state == BlockerState.UnReached)
        {
            notPassed.gameObject.SetActive(false);
            passed.gameObject.SetActive(false);
        }
        else if (state == BlockerState.Passed)
        {
            notPassed.gameObject.SetActive(false);
            passed.gameObject.SetActive(true);
            blocktrans.gameObject.SetActive(false);
        }
        else if (state == BlockerState.Available)
        {
            passed.gameObject.SetActive(false);
            notPassed.gameObject.SetActive(true);
        }
    }
}
