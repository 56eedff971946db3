/*
 * Runs the scrolling 3D level map. It builds the map scene, shows one map-area prefab at a time,
 * and places stage buttons, blockers, reward boards, portals and friends' heads on it. It also
 * moves the camera and the player's head marker between these objects. Init must run once after
 * construction: it loads the map objects and the reward table, then calls ChangeMapArea, which
 * every later area switch also goes through and which rebuilds all per-area state. Update steps by
 * Time.deltaTime, eases the camera's z toward m_targetZ and slides the head once
 * m_newStageMoveStartTime is set; OnMoveHeadEnd then acts on m_moveToType. Touch handlers are
 * registered in ActiveMap and removed in DeActiveMap, and virtual hooks let a subclass add
 * visuals.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using HedgehogTeam.EasyTouch;
using Newtonsoft.Json;
using UnityEngine;

public class MapController
{
	public int CurrentMapIndex
	{
		get
		{
			return this.m_curMapIndex;
		}
	}

	/// <summary>
	/// Registers this object as the static Instance, so the last one constructed wins. It also
	/// creates the MapUI helper that later checks popups and blockers. Map objects are not found
	/// here; Init has to run before most other members work.
	/// </summary>
	public MapController()
	{
		MapController.Instance = this;
		// The head-download event is only hooked when the login manager already exists; otherwise
		// a downloaded avatar won't refresh the head marker until something else calls
		// RefreshMySocialHead.
		if (CloudLoginManager.Instance != null)
		{
			CloudLoginManager.Instance.OnDownloadHead += this.Instance_OnDownloadHead;
		}
		this.m_mapUI = MapUI.Create();
	}

	private void Instance_OnDownloadHead()
	{
		this.RefreshMySocialHead();
	}

	/// <summary>
	/// A head move is under way from when HeadMoveToStage or SetNewStageMoveStart stamps a start
	/// time until OnMoveHeadEnd clears it back to 0.
	/// </summary>
	public bool IsMoving()
	{
		return this.m_newStageMoveStartTime > 0f;
	}

	/// <summary>
	/// Returns the first area whose end stage is at or above the given stage. With an end array of
	/// {15, 35}, stage 15 gives 0 and stage 20 gives 1. A stage past the last end matches nothing
	/// and returns the initial 0.
	/// </summary>
	public int GetMapAreaIndex(int stage)
	{
		int result = 0;
		for (int i = 0; i < CapsConfig.MapAreaEndStageArray.Length; i++)
		{
			if (stage <= CapsConfig.MapAreaEndStageArray[i])
			{
				result = i;
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Switches rendering from the game camera to the map camera, re-enables input and the map
	/// object, and fades the near and fog overlays in.
	/// </summary>
	public void Show()
	{
		if (GlobalVars.cameraMap != null)
		{
			GlobalVars.cameraMap.GetComponent<Camera>().enabled = true;
		}
		GlobalVars.cameraGame.gameObject.SetActive(false);
		if (MapController.Instance != null)
		{
			MapController.Instance.ActiveMap();
			MapController.Instance.ShowMapObj();
		}
		MapController.Instance.OpenFog(true, true);
	}

	/// <summary>
	/// Three outcomes. Opening activates both overlays and optionally plays their fades forward.
	/// Closing with animation plays the fades in reverse but leaves the objects active. Closing
	/// without animation just deactivates them.
	/// </summary>
	public void OpenFog(bool open, bool playAnim = true)
	{
		if (open)
		{
			this.m_mapNearTweener.gameObject.SetActive(true);
			this.m_mapFogTweener.gameObject.SetActive(true);
			if (playAnim)
			{
				this.m_mapNearTweener.PlayForward();
				this.m_mapFogTweener.PlayForward();
			}
		}
		else if (playAnim)
		{
			this.m_mapNearTweener.PlayReverse();
			this.m_mapFogTweener.PlayReverse();
		}
		else
		{
			this.m_mapNearTweener.gameObject.SetActive(false);
			this.m_mapFogTweener.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// The -1 area index makes sure the ChangeMapArea call at the end of Init never takes its early
	/// return for the "same area" case.
	/// </summary>
	public void Init()
	{
		this.m_curMapIndex = -1;
		GameObject prefab = Resources.Load("StartObjects/Map3D") as GameObject;
		GameObject gameObject = UnityEngine.Object.Instantiate(prefab);
		gameObject.name = "Map3D";
		// Everything after this relies on the Map3D prefab having just been instantiated, since
		// the camera, head, portals and templates are found by name under it.
		GlobalVars.cameraMap = GameObject.Find("Map3D/StageObjs/CameraTarget/Camera3D");
		CameraEffectManager.Singleton.m_map3DCamera = GlobalVars.cameraMap.GetComponent<Camera>();
		GameObject centerAnchor = GameObject.Find("NGUIRootUI/CenterAnchor");
		prefab = Resources.Load("StartObjects/MapMask") as GameObject;
		gameObject = UnityEngine.Object.Instantiate(prefab);
		gameObject.name = "MapMask";
		gameObject.transform.parent = centerAnchor.transform;
		gameObject.transform.localPosition = new Vector3(0f, 0f, 0f);
		gameObject.transform.localScale = new Vector3(1f, 1f, 1f);
		this.m_camera3D = GlobalVars.cameraMap.GetComponent<Camera>();
		this.m_cameraUI = GlobalVars.cameraGame.GetComponent<Camera>();
		this.m_map3DObj = GameObject.Find("Map3D");
		// The head marker, the social-head template and the reward-board template are scene
		// objects that are later cloned or moved, not loaded per area.
		this.m_headTrans = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "HeadObj");
		this.m_headCloud = this.m_headTrans.Find("CloudHead").GetComponent<MeshAtlas>();
		this.m_headPlayer = this.m_headTrans.FindChild<MeshAtlas>("CloudHeadPlayer");
		this.m_socialHeadsTrans = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "SocialHeads");
		this.m_socialHeadItem = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "StageObjSocial");
		this.cameraTarget = GameObject.Find("CameraTarget").transform;
		this.m_camMoveTween = this.cameraTarget.GetComponent<TweenPosition>();
		this.m_levelRewardsObjInstance = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "StageReward").gameObject;
		Transform rootUI = GameObject.Find("NGUIRootUI").transform;
		this.m_mapNearTweener = UIToolkits.FindComponent<TweenAlpha>(rootUI, "MapNear");
		// Sampling both alpha tweens at 0 starts the near and fog overlays at their tween start,
		// so the first OpenFog fades them from there.
		this.m_mapNearTweener.Sample(0f, false);
		this.m_mapFogTweener = UIToolkits.FindComponent<TweenAlpha>(rootUI, "MapFog");
		this.m_mapFogTweener.Sample(0f, false);
		GameObject bird = GameObject.Find("FlyBird");
		if (bird != null)
		{
			this.m_bird = bird.transform;
			this.m_bird.gameObject.SetActive(false);
			this.m_birdAnim = this.m_bird.GetComponent<Animation>();
		}
		// -1 means no stage is pending as the head's move target.
		this.m_newStageNumber = -1;
		int mapAreaIndex = this.GetMapAreaIndex(LocalUser.Current.StageAvailableCount);
		// Overshoot curve for stage buttons popping in: it rises to 1.12 at 45% of the time, dips
		// to 0.924 at 71.6%, and settles at 1.
		Keyframe[] keys = new Keyframe[]
		{
			new Keyframe(0f, 0f),
			new Keyframe(0.45f, 1.12f),
			new Keyframe(0.716f, 0.924f),
			new Keyframe(1f, 1f)
		};
		this.m_stageAnim = new AnimationCurve(keys);
		this.LoadLevelReward();
		// Both social-avatar parts of the head start hidden; SetMySocialHead turns them on once a
		// downloaded texture exists.
		UIToolkits.FindComponent<Component>(this.m_headTrans, "MySocialHead").gameObject.SetActive(false);
		UIToolkits.FindComponent<Component>(this.m_headTrans, "SocialHead3d").gameObject.SetActive(false);
		// The subclass hook runs before the first area is built, because ChangeMapArea's refresh
		// calls use the head offsets and the virtual stage and blocker hooks.
		this.OnInit();
		this.ChangeMapArea(mapAreaIndex, false);
	}

	public virtual void OnInit()
	{
	}

	/// <summary>
	/// Parses the LevelRewards text file into m_levelRewardsMap. Each line is split on tabs and
	/// spaces: a numeric key, a sprite name, a description key, and an optional reward string.
	/// Stage rewards use the stage number as key; blocker rewards use the blocker stage plus 1000,
	/// which RefreshBlocker and OnClickReward depend on.
	/// </summary>
	private void LoadLevelReward()
	{
		string content = ResourceManager.Singleton.LoadTextFile("LevelRewards");
		if (content != string.Empty)
		{
			using (StringReader stringReader = new StringReader(content))
			{
				string line = stringReader.ReadLine();
				for (;;)
				{
					if (line == null)
					{
						break;
					}
					// Lines starting with // and blank lines are skipped without being parsed.
					if (line.StartsWith("//"))
					{
						line = stringReader.ReadLine();
					}
					else if (string.IsNullOrEmpty(line))
					{
						line = stringReader.ReadLine();
					}
					else
					{
						string[] fields = line.Split(new string[]
						{
							"\t",
							" "
						}, StringSplitOptions.RemoveEmptyEntries);
						if (fields.Length > 0)
						{
							LevelRewards levelRewards = new LevelRewards();
							int key = Convert.ToInt32(fields[0]);
							levelRewards.spriteName = fields[1];
							levelRewards.describe = fields[2];
							if (fields.Length > 3)
							{
								levelRewards.rewards = CapsConfig.TranslateStrToRewards(fields[3]);
							}
							// Dictionary.Add throws on a repeated key, so each key may appear only
							// once in the file.
							this.m_levelRewardsMap.Add(key, levelRewards);
						}
						line = stringReader.ReadLine();
					}
				}
			}
		}
	}

	public virtual void OnChangeMapArea(int index)
	{
	}

	protected virtual void OnUpdate()
	{
	}

	public virtual void RefreshStageSprites(int stageNum, Transform stageTrans)
	{
	}

	public MapController.MoveFlow HeadMoveFlow
	{
		get
		{
			return this.m_moveToType;
		}
	}

	/// <summary>
	/// Rebuilds the whole map for one area, skipped when that area is already shown unless bforce
	/// is set. The new area prefab is loaded by 1-based name, so index 0 loads MapArea1. The
	/// previous area is destroyed only after the new one is in place. Everything parented to it
	/// goes with it, which is why the social-head and reward-object maps are cleared afterwards.
	/// </summary>
	public void ChangeMapArea(int index, bool bforce = false)
	{
		if (index == this.m_curMapIndex && !bforce)
		{
			return;
		}
		this.RefreshMySocialHead();
		// A fresh help-particle copy is made for each area and parented to the area object, so it
		// is destroyed together with that area.
		this.m_helpParticle = UnityEngine.Object.Instantiate(UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "LevelHelpEffect").gameObject);
		this.m_helpParticle.SetActive(false);
		GameObject oldMapAreaObj = this.m_curMapAreaObj;
		this.m_curMapAreaObj = UnityEngine.Object.Instantiate(Resources.Load("MapArea" + (index + 1))) as GameObject;
		this.m_helpParticle.transform.parent = this.m_curMapAreaObj.transform;
		this.m_curMapAreaObj.transform.parent = this.m_map3DObj.transform;
		this.m_curMapAreaObj.transform.localPosition = Vector3.zero;
		this.m_curMapIndex = index;
		this.m_stageBtnsTrans = UIToolkits.FindComponent<Transform>(this.m_curMapAreaObj.transform, "StageButtons");
		// The array size comes from the prefab's child count. Only the first m_curMapSize entries
		// get a stage number; RefreshMapStages hides the rest.
		this.m_mapStages = new Transform[this.m_stageBtnsTrans.childCount];
		if (index > 0)
		{
			// Stage count of this area is the difference of consecutive end stages; with ends {15,
			// 35}, area 1 holds 35 - 15 = 20 stages.
			this.m_curMapSize = CapsConfig.MapAreaEndStageArray[index] - CapsConfig.MapAreaEndStageArray[index - 1];
		}
		else
		{
			this.m_curMapSize = CapsConfig.MapAreaEndStageArray[0];
		}
		for (int i = 0; i < this.m_mapStages.Length; i++)
		{
			this.m_mapStages[i] = this.m_stageBtnsTrans.Find("Stage" + (i + 1));
		}
		if (GameEnviroment.Instance.EnableRiddleStage && RiddleManager.Singleton != null)
		{
			RiddleManager.Singleton.InitCurrentMap(this.m_curMapAreaObj.transform);
		}
		// When the head is parked at a blocker, the blocker object is named after the finished
		// stage count, for example Blocker30 when 30 stages are done.
		if (this.IsHeadStopInBlocker())
		{
			this.m_currentBlockerTrans = UIToolkits.FindComponent<Transform>(this.m_curMapAreaObj.transform, "Blocker" + LocalUser.Current.FinishedStageCount);
		}
		this.RefreshPortals();
		// Area index 1 gets its own fog tint from Map2FogColor, and every other area uses white.
		// In the Full app flow the alpha starts at 0; otherwise Unity's three-argument Color gives
		// alpha 1.
		if (index == 1)
		{
			if (GlobalVars.CurAppFlow == TAppFlow.Full)
			{
				this.m_mapFogTweener.GetComponent<UISprite>().color = new Color(CapsConfig.Map2FogColor[0], CapsConfig.Map2FogColor[1], CapsConfig.Map2FogColor[2], 0f);
			}
			else
			{
				this.m_mapFogTweener.GetComponent<UISprite>().color = new Color(CapsConfig.Map2FogColor[0], CapsConfig.Map2FogColor[1], CapsConfig.Map2FogColor[2]);
			}
		}
		else if (GlobalVars.CurAppFlow == TAppFlow.Full)
		{
			this.m_mapFogTweener.GetComponent<UISprite>().color = new Color(1f, 1f, 1f, 0f);
		}
		else
		{
			this.m_mapFogTweener.GetComponent<UISprite>().color = new Color(1f, 1f, 1f);
		}
		// The far camera limit comes from MapAreaEndPoszArray, with 240 used for areas past the
		// end of that array. The tween's target z takes the value before the wide-screen
		// adjustment.
		if (this.m_curMapIndex >= CapsConfig.MapAreaEndPoszArray.Length)
		{
			this.m_endPos = 240f;
		}
		else
		{
			this.m_endPos = CapsConfig.MapAreaEndPoszArray[this.m_curMapIndex];
		}
		this.m_camMoveTween.to.z = this.m_endPos;
		// In wide mode the scroll range grows by 4 at the near end and 12 at the far end.
		if (BaseApplication.BaseSingleton.IsWideMode)
		{
			this.m_startPos = CapsConfig.MapStartPosZ - 4;
			this.m_endPos += 12f;
		}
		else
		{
			this.m_startPos = CapsConfig.MapStartPosZ;
		}
		// A camera left outside the new area's range is snapped to the nearest bound, and the
		// target is set there too so Update doesn't ease it back out.
		if (this.cameraTarget.localPosition.z < this.m_startPos)
		{
			this.m_targetZ = this.m_startPos;
			this.cameraTarget.LocalPositionZ(this.m_startPos);
		}
		if (this.cameraTarget.localPosition.z > this.m_endPos)
		{
			this.m_targetZ = this.m_endPos;
			this.cameraTarget.LocalPositionZ(this.m_endPos);
		}
		UnityEngine.Object.DestroyImmediate(oldMapAreaObj);
		this.m_SocialHeadsMap.Clear();
		this.m_levelRewardsObjMap.Clear();
		// The portals are found only after the old area is gone, so a by-name search under Map3D
		// can't return objects from the area just destroyed.
		this.m_portalToNextArea = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "PortalToNextArea");
		this.m_portalToNextAreaEffect = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "PortalToNextAreaEffect");
		this.m_portalToLastArea = UIToolkits.FindComponent<Transform>(this.m_map3DObj.transform, "PortalToLastArea");
		// This order matters: stages and reward boards must exist before blockers reuse the reward
		// map, and the stage transforms must exist before RefreshMyHead places the head on one.
		this.SetStageHelp(true);
		this.RefreshMapStages();
		this.HideAreaStages();
		this.RefreshBlocker();
		this.RefreshMyHead();
		this.OnChangeMapArea(index);
	}

	/// <summary>
	/// Scrolls to the player's furthest open stage, but only when that stage lies in the area
	/// already shown; it never switches area.
	/// </summary>
	public void TryMoveToArrivedStage()
	{
		int mapAreaIndex = this.GetMapAreaIndex(LocalUser.Current.StageAvailableCount);
		if (mapAreaIndex == this.m_curMapIndex)
		{
			this.MoveToStage(LocalUser.Current.StageAvailableCount, null);
		}
	}

	/// <summary>
	/// Sets up every blocker of the current area by comparing it with the furthest open stage. A
	/// blocker not yet reached is shown without a working collider and gets a reward board keyed at
	/// stage + 1000. The blocker at the open stage is shown and tappable. A passed blocker only
	/// gets the Passed state; its visibility is left as it is.
	/// </summary>
	public void RefreshBlocker()
	{
		int[] blockLevelArray = CapsConfig.BlockLevelArray;
		for (int i = 0; i < blockLevelArray.Length; i++)
		{
			int blockStage = blockLevelArray[i];
			// Blocker stages beyond the game's total stage count are ignored.
			if (blockStage <= CapsConfig.TotalStageCount)
			{
				int mapAreaIndex = this.GetMapAreaIndex(blockStage);
				if (mapAreaIndex == this.m_curMapIndex)
				{
					Transform blockerTrans = UIToolkits.FindComponent<Transform>(this.m_curMapAreaObj.transform, "Blocker" + blockStage);
					if (blockStage > LocalUser.Current.StageAvailableCount)
					{
						blockerTrans.gameObject.SetActive(true);
						blockerTrans.GetComponent<BoxCollider>().enabled = false;
						this.RefreshCurrentBlocker(blockerTrans, blockStage, MapController.BlockerState.UnReached);
						LevelRewards levelRewards = null;
						this.m_levelRewardsMap.TryGetValue(blockStage + 1000, out levelRewards);
						GameObject rewardObj = null;
						this.m_levelRewardsObjMap.TryGetValue(blockStage + 1000, out rewardObj);
						if (levelRewards != null && rewardObj == null && blockStage > LocalUser.Current.StageAvailableCount)
						{
							rewardObj = UIToolkits.Instantiate(this.m_levelRewardsObjInstance);
							rewardObj.SetActive(true);
							rewardObj.transform.parent = this.m_curMapAreaObj.transform;
							rewardObj.transform.position = blockerTrans.position;
							rewardObj.name = "Reward" + (blockStage + 1000);
							this.m_levelRewardsObjMap.Add(blockStage + 1000, rewardObj);
							UIToolkits.FindComponent<MeshAtlas>(rewardObj.transform, "StageRewardBoard").spriteName = levelRewards.spriteName;
						}
					}
					else if (blockStage == LocalUser.Current.StageAvailableCount)
					{
						blockerTrans.gameObject.SetActive(true);
						blockerTrans.GetComponent<BoxCollider>().enabled = true;
						this.RefreshCurrentBlocker(blockerTrans, blockStage, MapController.BlockerState.Available);
					}
					else
					{
						this.RefreshCurrentBlocker(blockerTrans, blockStage, MapController.BlockerState.Passed);
					}
				}
			}
		}
	}

	protected virtual void RefreshCurrentBlocker(Transform blocktrans, int blockStage, MapController.BlockerState state)
	{
	}

	/// <summary>
	/// Intro sequence for the first area only. The camera tween, bird tween and bird animation run
	/// together, and the stage buttons prepared by HideAreaStages scale in. Setting m_moveToType to
	/// FlyBird makes Update hand the camera to the tween and lock the back button. The tween's
	/// finish callback is cleared before it is set, so a repeat call can't schedule BirdFlyFinished
	/// twice.
	/// </summary>
	public void BirdFly()
	{
		BaseApplication.BaseSingleton.mCurGameState.ClosePopUpWindow(true, false);
		if (this.m_curMapIndex == 0)
		{
			this.m_moveToType = MapController.MoveFlow.FlyBird;
			this.m_camMoveTween.PlayForward();
			this.m_bird.gameObject.SetActive(true);
			TweenPosition birdTween = this.m_bird.GetComponent<TweenPosition>();
			birdTween.enabled = true;
			birdTween.PlayForward();
			this.m_birdAnim.Rewind();
			this.m_birdAnim.Play();
			this.m_camMoveTween.onFinished.Clear();
			EventDelegate.Set(this.m_camMoveTween.onFinished, delegate
			{
				Timer.AddDelayFunc(0.7f, this.BirdFlyFinished);
			});
			for (int i = 0; i < this.m_curMapSize; i++)
			{
				// Slots past the last existing stage stay hidden. Slot 0 is left alone because
				// HideAreaStages already shows it.
				if (this.m_curMapIndex * this.m_curMapSize + i + 1 > CapsConfig.TotalStageCount)
				{
					this.m_mapStages[i].gameObject.SetActive(false);
				}
				else if (i > 0)
				{
					this.m_mapStages[i].gameObject.SetActive(true);
					TweenScale stageTween = this.m_mapStages[i].gameObject.GetComponent<TweenScale>();
					if (stageTween != null)
					{
						stageTween.enabled = true;
						stageTween.PlayForward();
					}
				}
			}
		}
	}

	/// <summary>
	/// Returns the camera to stage 1. When exactly two stages are open, the head walks to stage 2
	/// after 0.5 seconds, and that move unlocks the back button when it ends; otherwise the back
	/// button is unlocked here.
	/// </summary>
	private void BirdFlyFinished()
	{
		this.m_bird.gameObject.SetActive(false);
		this.CameraMoveTo(this.m_mapStages[0].transform.localPosition, true);
		if (LocalUser.Current.StageAvailableCount == 2)
		{
			Timer.AddDelayFunc(0.5f, delegate
			{
				this.HeadMoveToStage(LocalUser.Current.StageAvailableCount);
			});
			return;
		}
		GlobalVars.LockBackButton = false;
	}

	/// <summary>
	/// Prepares the first-area reveal while the area tip is pending and map story is enabled. Stage
	/// 1 stays visible. Every later stage is hidden at scale zero with a disabled TweenScale that
	/// BirdFly later starts. The delays are staggered by slot, so slot 3 waits 0.08 × 3 = 0.24
	/// seconds with the base delay.
	/// </summary>
	public void HideAreaStages()
	{
		if (this.m_curMapIndex == 0 && GlobalVars.NeedPlayArearTip == 1 && CapsConfig.Instance.OpenMapStory == 1)
		{
			float delay = 0f;
			float duration = 0.2f;
			for (int i = 0; i < this.m_curMapSize; i++)
			{
				if (this.GetStageNumFromIndex(i) > CapsConfig.TotalStageCount)
				{
					this.m_mapStages[i].gameObject.SetActive(false);
				}
				else if (i == 0)
				{
					this.m_mapStages[i].gameObject.SetActive(true);
				}
				else
				{
					delay = this.GetStageShowDelay() * i;
					this.m_mapStages[i].gameObject.SetActive(false);
					this.m_mapStages[i].localScale = new Vector3(0f, 0f, 0f);
					TweenScale tweenScale = this.m_mapStages[i].gameObject.GetComponent<TweenScale>();
					if (tweenScale == null)
					{
						tweenScale = this.m_mapStages[i].gameObject.AddComponent<TweenScale>();
					}
					tweenScale.enabled = false;
					tweenScale.delay = delay;
					tweenScale.duration = duration;
					tweenScale.animationCurve = this.m_stageAnim;
					tweenScale.from = new Vector3(0f, 0f, 0f);
					// Z stays 1 while x and y grow to 2.5, so the buttons grow only in the map
					// plane.
					tweenScale.to = new Vector3(2.5f, 2.5f, 1f);
				}
			}
		}
	}

	protected virtual float GetStageShowDelay()
	{
		return 0.08f;
	}

	/// <summary>
	/// Idempotent through bActive, so touch handlers are never subscribed twice.
	/// </summary>
	public void ActiveMap()
	{
		if (this.bActive)
		{
			return;
		}
		this.bActive = true;
		EasyTouch.On_SimpleTap += this.OnTap;
		EasyTouch.On_Swipe += this.OnDrag;
		EasyTouch.On_SwipeStart += this.OnDragStart;
		this.SetStageHelp(true);
		LoginState.Instance.RefreshColorMask();
		CameraEffectManager.Singleton.EndBlurRapid();
		HudManager.Instance.ShowMapItems();
		// After a version upgrade the head is forced to walk again. Unless it is parked at a
		// blocker, the open stage is reset to finished + 1. The flag is also persisted so the move
		// is remembered if interrupted.
		if (GlobalVars.VersionUp)
		{
			GlobalVars.VersionUp = false;
			LocalUser.Current.NeedMoveHeadToNextStage = 1;
			if (!this.IsHeadStopInBlocker())
			{
				LocalUser.Current.StageAvailableCount = LocalUser.Current.FinishedStageCount + 1;
			}
			DB.SetInt("NeedMoveHeadToNextStage", 1);
		}
		if (LocalUser.Current.NeedMoveHeadToNextStage == 1)
		{
			this.HeadMoveToStage(LocalUser.Current.StageAvailableCount);
		}
	}

	/// <summary>
	/// Mirrors ActiveMap. It also drops any pending move target, so a move can't resume from a
	/// stale stage number.
	/// </summary>
	public void DeActiveMap()
	{
		if (!this.bActive)
		{
			return;
		}
		this.bActive = false;
		EasyTouch.On_SimpleTap -= this.OnTap;
		EasyTouch.On_Swipe -= this.OnDrag;
		EasyTouch.On_SwipeStart -= this.OnDragStart;
		this.m_newStageNumber = -1;
		this.SetStageHelp(false);
	}

	public void HideMapObj()
	{
		this.m_map3DObj.SetActive(false);
	}

	public void ShowMapObj()
	{
		this.m_map3DObj.SetActive(true);
	}

	/// <summary>
	/// Refreshes one stage button. A stage above the open stage is drawn as a closed point with no
	/// number and no collider, unless DeveloperMode is on. Open stages show their number, hide
	/// their reward board and let the subclass draw sprites. Stage numbers outside the current
	/// area's slots throw.
	/// </summary>
	public void RefreshStage(int stageNum)
	{
		int openStage = LocalUser.Current.StageAvailableCount;
		// While the area tip is pending, only stage 1 counts as open for display, even if more
		// stages are unlocked.
		if (GlobalVars.NeedPlayArearTip == 1)
		{
			openStage = 1;
		}
		int indexFromStageNum = this.GetIndexFromStageNum(stageNum);
		if (indexFromStageNum < 0 || indexFromStageNum >= this.m_mapStages.Length)
		{
			throw new Exception("MapController.RefreshStage, stage=" + stageNum + ",index=" + indexFromStageNum);
		}
		Transform stageTrans = this.m_mapStages[indexFromStageNum];
		MeshAtlas point = UIToolkits.FindComponent<MeshAtlas>(stageTrans, "Point");
		MeshAtlas star = UIToolkits.FindComponent<MeshAtlas>(stageTrans, "Star");
		Collider stageCollider = stageTrans.GetComponent<Collider>();
		StageNumber3D stageNumber3D = UIToolkits.FindComponent<StageNumber3D>(stageTrans, "Number");
		LevelRewards levelRewards = null;
		this.m_levelRewardsMap.TryGetValue(stageNum, out levelRewards);
		GameObject rewardObj = null;
		this.m_levelRewardsObjMap.TryGetValue(stageNum, out rewardObj);
		// A reward board is created once per locked stage that has a reward entry; reopened stages
		// reuse the board through m_levelRewardsObjMap.
		if (levelRewards != null && rewardObj == null && stageNum > LocalUser.Current.StageAvailableCount)
		{
			rewardObj = UIToolkits.Instantiate(this.m_levelRewardsObjInstance);
			rewardObj.SetActive(true);
			rewardObj.transform.parent = this.m_curMapAreaObj.transform;
			rewardObj.transform.position = stageTrans.position;
			rewardObj.name = "Reward" + stageNum;
			if (!this.m_levelRewardsObjMap.ContainsKey(stageNum))
			{
				this.m_levelRewardsObjMap.Add(stageNum, rewardObj);
			}
			UIToolkits.FindComponent<MeshAtlas>(rewardObj.transform, "StageRewardBoard").spriteName = levelRewards.spriteName;
		}
		point.gameObject.SetActive(true);
		if (!GlobalVars.DeveloperMode && stageNum > openStage)
		{
			if (star != null)
			{
				star.gameObject.SetActive(false);
			}
			stageNumber3D.gameObject.SetActive(false);
			point.spriteName = "MapPoint_NotOpen";
			stageCollider.enabled = false;
		}
		else
		{
			if (rewardObj != null)
			{
				rewardObj.SetActive(false);
			}
			stageNumber3D.gameObject.SetActive(true);
			stageNumber3D.SetStageNumber(stageNum);
			this.RefreshStageSprites(stageNum, stageTrans);
			stageCollider.enabled = true;
		}
		this.RefreshFriendHeads(stageNum);
	}

	/// <summary>
	/// The next-area portal stays hidden until the furthest open stage lies past this area's last
	/// stage; DeveloperMode always shows it.
	/// </summary>
	public void RefreshPortals()
	{
		if (LocalUser.Current.StageAvailableCount <= CapsConfig.MapAreaEndStageArray[this.m_curMapIndex] && !GlobalVars.DeveloperMode)
		{
			if (this.m_portalToNextArea != null)
			{
				this.m_portalToNextArea.gameObject.SetActive(false);
			}
			if (this.m_portalToNextAreaEffect != null)
			{
				this.m_portalToNextAreaEffect.gameObject.SetActive(false);
			}
		}
		else
		{
			if (this.m_portalToNextArea != null)
			{
				this.m_portalToNextArea.gameObject.SetActive(true);
			}
			if (this.m_portalToNextAreaEffect != null)
			{
				this.m_portalToNextAreaEffect.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// When the head walked here by itself (MoveToPortal), friends' data is synced before the
	/// switch. The area change runs behind the loading screen. The camera jumps without easing to
	/// the new area's first stage, and 0.5 seconds later the loading screen closes and the map
	/// tutorial and story start.
	/// </summary>
	public void OnPortalToNextArea()
	{
		if (this.m_moveToType == MapController.MoveFlow.MoveToPortal)
		{
			CloudStore.Instance.SyncFriendsDatas();
		}
		AudioController.Play("Button");
		UILoading.ShowLoading(delegate
		{
			this.ChangeMapArea(this.m_curMapIndex + 1, false);
			this.CameraMoveTo(this.m_mapStages[0].localPosition, false);
			Timer.AddDelayFunc(0.5f, delegate
			{
				UILoading.HideLoading(delegate
				{
					this.StartMapFtue();
					this.m_mapUI.ShowMapStory();
				});
			});
		}, 0f, null);
	}

	/// <summary>
	/// Same flow backwards: the camera is placed at the previous area's next-area portal, where the
	/// head left that area.
	/// </summary>
	public void OnPortalToLastArea()
	{
		AudioController.Play("Button");
		UILoading.ShowLoading(delegate
		{
			this.ChangeMapArea(this.m_curMapIndex - 1, false);
			this.CameraMoveTo(this.m_portalToNextArea.transform.localPosition, false);
			Timer.AddDelayFunc(0.5f, delegate
			{
				UILoading.HideLoading(null);
			});
		}, 0f, null);
	}

	public virtual void TapOnMap(string objName, GameObject obj)
	{
	}

	/// <summary>
	/// Resolves a tap by raycasting from the 3D map camera and reading the name of the collider
	/// hit. Taps are ignored while a camera move waits for its callback, while the view is blurred,
	/// or while any head or bird flow runs. Stage, blocker and portal hits return early, so only
	/// the other hits reach the subclass TapOnMap hook.
	/// </summary>
	public void OnTap(Gesture gesture)
	{
		if (this.m_moveToCallback != null)
		{
			return;
		}
		if (CameraEffectManager.Singleton.Blured || this.m_moveToType != MapController.MoveFlow.None)
		{
			return;
		}
		Ray ray = this.m_camera3D.ScreenPointToRay(gesture.position);
		RaycastHit raycastHit;
		if (Physics.Raycast(ray, out raycastHit, float.MaxValue))
		{
			string name = raycastHit.collider.gameObject.name;
			if (name.Equals("StageRewardBoard"))
			{
				// Reward objects are named "Reward" plus their key, so the text after the sixth
				// character is the key: Reward1012 gives 1012, the reward of blocker 12.
				if (raycastHit.collider.gameObject.transform.parent.name.Length >= 6)
				{
					this.OnClickReward(Convert.ToInt32(raycastHit.collider.gameObject.transform.parent.name.Substring(6)));
				}
			}
			else if (name.Length >= 5 && name.Substring(0, 5).Equals("Stage"))
			{
				// "Stage7" is slot 6, which GetStageNumFromIndex turns into a stage number for the
				// current area.
				this.OnStageClicked(this.GetStageNumFromIndex(Convert.ToInt32(name.Substring(5)) - 1));
				return;
			}
			if (GameEnviroment.Instance.EnableRiddleStage && name.Length >= 6 && name.Substring(0, 6).Equals("Riddle"))
			{
				int riddleNumber = Convert.ToInt32(name.Substring(6));
				this.OnRiddleClicked(riddleNumber);
			}
			// Any blocker hit opens the current blocker stored in m_currentBlockerTrans, not the
			// blocker object that was tapped.
			if (raycastHit.collider.gameObject.name.Length > 7 && raycastHit.collider.gameObject.name.Substring(0, 7).Equals("Blocker"))
			{
				this.OnBlockerClicked();
				return;
			}
			else if (raycastHit.collider.gameObject.name.Equals("PortalToNextArea"))
			{
				this.OnPortalToNextArea();
				return;
			}
			else if (raycastHit.collider.gameObject.name.Equals("PortalToLastArea"))
			{
				this.OnPortalToLastArea();
				return;
			}
			else if (raycastHit.collider.gameObject.name == "SocialHead0")
			{
				for (int i = 1; i < 9; i++)
				{
					TweenPosition tweenPosition = UIToolkits.FindComponent<TweenPosition>(raycastHit.collider.gameObject.transform.parent, "SocialHead" + i);
					if (tweenPosition.gameObject.activeSelf)
					{
						tweenPosition.ResetToBeginning();
						tweenPosition.PlayForward();
					}
				}
			}
			if (raycastHit.collider.gameObject.name.Contains("SocialHead"))
			{
				CloudFriendData transData = TransformDataManager.Instance.GetTransData<CloudFriendData>(raycastHit.collider.gameObject.transform);
				if (transData == null)
				{
					return;
				}
				// The notice shows the friend's name, furthest stage and stars. When TotalStars is
				// 0 or below, the per-stage Stars are summed instead.
				InGameNoticeManager.Instance.AddNotice(string.Format(Localization.Get("NoticeFriendInMap"), transData.DisplayName, transData.AvailabeStage, (transData.TotalStars <= 0) ? transData.Stars.Sum() : transData.TotalStars), 3f);
			}
			this.TapOnMap(raycastHit.collider.gameObject.name, raycastHit.collider.gameObject);
		}
	}

	/// <summary>
	/// True when the furthest open stage is the first stage of an area and map story is on. In area
	/// 0 that means stage 2 is open; elsewhere it means the stage before it is an area end, so with
	/// ends {15, 35}, stage 16 counts.
	/// </summary>
	public bool IsAreaFirstStage()
	{
		if (LocalUser.Current.StageAvailableCount > 1 && CapsConfig.Instance.OpenMapStory == 1)
		{
			if (this.m_curMapIndex == 0)
			{
				return LocalUser.Current.StageAvailableCount == 2;
			}
			if (Array.IndexOf(CapsConfig.MapAreaEndStageArray, LocalUser.Current.StageAvailableCount - 1) > -1)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Turns a slot in the current area into a global stage number: with ends {15, 35} and area 1
	/// shown, slot 0 is stage 16.
	/// </summary>
	public int GetStageNumFromIndex(int index)
	{
		if (this.m_curMapIndex > 0)
		{
			return CapsConfig.MapAreaEndStageArray[this.m_curMapIndex - 1] + index + 1;
		}
		return index + 1;
	}

	/// <summary>
	/// Inverse of GetStageNumFromIndex, but it uses the area the stage belongs to rather than the
	/// area shown: stage 16 maps to slot 0 whichever area is current.
	/// </summary>
	public int GetIndexFromStageNum(int num)
	{
		int mapAreaIndex = this.GetMapAreaIndex(num);
		if (mapAreaIndex > 0)
		{
			return num - CapsConfig.MapAreaEndStageArray[mapAreaIndex - 1] - 1;
		}
		return num - 1;
	}

	/// <summary>
	/// Finishes a head move. It snaps the head to its target plus the head offsets and clears the
	/// move-again flag locally, on the cloud user and in DB, uploading if logged in. It then waits
	/// and performs the action the move was for. Blocker rewards are keyed at stage + 1000, so the
	/// key is shifted before the reward board at the arrival point is removed.
	/// </summary>
	public void OnMoveHeadEnd(int stageNum)
	{
		int moveToStageNum = stageNum;
		if (this.m_moveToType == MapController.MoveFlow.MoveToBlocker)
		{
			moveToStageNum += 1000;
		}
		GameObject rewardObj;
		if (this.m_levelRewardsObjMap.TryGetValue(moveToStageNum, out rewardObj))
		{
			UnityEngine.Object.DestroyImmediate(rewardObj);
			this.m_levelRewardsObjMap.Remove(moveToStageNum);
		}
		if (this.moveTo != null)
		{
			this.m_headTrans.position = this.moveTo.position;
		}
		else
		{
			Debug.LogError("moveTo is null");
		}
		this.m_headTrans.localPosition = new Vector3(this.m_headTrans.localPosition.x + this.HeadXOffset, this.m_headTrans.localPosition.y + this.HeadYOffset, this.m_headTrans.localPosition.z + this.HeadZOffset);
		LocalUser.Current.NeedMoveHeadToNextStage = 0;
		CloudLoginManager.Instance.CurrentUser["NeedMoveHeadToNextStage"] = 0;
		DB.SetInt("NeedMoveHeadToNextStage", 0);
		if (CloudLoginManager.Instance.CurrLoginState == KiiLoginState.LoginSuccess)
		{
			CloudLoginManager.Instance.UploadUserData(null, null);
		}
		int newStageNumber = this.m_newStageNumber;
		this.m_newStageNumber = -1;
		this.m_newStageMoveStartTime = 0f;
		// Blocker arrivals wait 0.3 seconds. Every other flow ends at 1 second, because the second
		// check overrides the 0.5 that stage and tutorial flows set first.
		float delay = 0.3f;
		if (this.m_moveToType == MapController.MoveFlow.MoveToStage || this.m_moveToType == MapController.MoveFlow.StartMapFtue)
		{
			this.m_currentBlockerTrans = null;
			delay = 0.5f;
			this.m_hasplayStageEffect = false;
		}
		if (this.m_moveToType != MapController.MoveFlow.MoveToBlocker)
		{
			delay = 1f;
		}
		// If a rating popup appears, the flow is reset to None, so the delayed action below does
		// nothing but clean up.
		if (this.m_mapUI.CheckRatePop(newStageNumber))
		{
			this.m_moveToType = MapController.MoveFlow.None;
		}
		Timer.AddDelayFunc(delay, delegate
		{
			if (this.m_moveToType == MapController.MoveFlow.MoveToStage)
			{
				LevelRewards levelRewards = null;
				this.m_levelRewardsMap.TryGetValue(moveToStageNum, out levelRewards);
				// A stage reached by walking opens only when neither a map reward popup nor a
				// challenge notice takes its place.
				if (!this.m_mapUI.CheckMapRewardPop(levelRewards) && !this.m_mapUI.CheckChallengeNoticePop())
				{
					this.OnStageClicked(newStageNumber);
				}
			}
			else if (this.m_moveToType == MapController.MoveFlow.MoveToBlocker)
			{
				this.OnBlockerClicked();
			}
			else if (this.m_moveToType == MapController.MoveFlow.MoveToPortal)
			{
				this.OnPortalToNextArea();
			}
			else if (this.m_moveToType == MapController.MoveFlow.StartMapFtue)
			{
				this.StartMapFtue();
			}
			this.moveFrom = null;
			this.moveTo = null;
			if (!this.m_helpParticle.gameObject.activeSelf)
			{
				this.SetStageHelp(true);
			}
			this.m_moveToType = MapController.MoveFlow.None;
			GlobalVars.LockBackButton = false;
			HudManager.Instance.OpenCollider();
		});
	}

	public virtual void OpenBlock()
	{
	}

	/// <summary>
	/// Shows the downloaded avatar when one exists, otherwise the built-in head sprite chosen by
	/// LocalHead.
	/// </summary>
	public void RefreshMySocialHead()
	{
		if (CloudLoginManager.Instance == null)
		{
			return;
		}
		if (CloudLoginManager.Instance.MyHeadImg == null)
		{
			this.m_headPlayer.gameObject.SetActive(true);
			this.m_headPlayer.spriteName = "Head" + LocalUser.Current.LocalHead;
		}
		else
		{
			this.SetMySocialHead(CloudLoginManager.Instance.MyHeadImg);
			this.m_headPlayer.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Each step returns early in a fixed order: loading, missing login state, open popup. A queued
	/// tutorial then starts. Next come the challenge list, the camera step, the tutorial window and
	/// the blocker UI, and only after them the head move or the idle checks. So the camera keeps
	/// easing while the tutorial window is open, but the head does not move.
	/// </summary>
	public void Update()
	{
		if (GlobalVars.IsLoading)
		{
			return;
		}
		if (LoginState.Instance == null)
		{
			Debug.LogError("LoginState.Instance == null");
			return;
		}
		if (LoginState.Instance.GetPopUpWindow() != null)
		{
			return;
		}
		if (this.m_startFtue)
		{
			this.m_startFtue = false;
			this.PopMapFtue();
		}
		if (UIWindowManager.Singleton.IsVisible("UIChallengeList"))
		{
			return;
		}
		if (this.m_moveToType == MapController.MoveFlow.FlyBird)
		{
			GlobalVars.LockBackButton = true;
		}
		else
		{
			// Exponential easing: each frame the camera covers deltaTime × 5 of the remaining
			// distance, so it slows as it nears m_targetZ and never overshoots.
			this.cameraTarget.LocalPositionZ(Mathf.Lerp(this.cameraTarget.localPosition.z, this.m_targetZ, Time.deltaTime * 5f));
			if (this.m_moveToCallback != null)
			{
				// The move callback fires once both z values round to the same integer; 60.6 and
				// 61.4 both count as arrived at 61.
				if (Mathf.RoundToInt(this.cameraTarget.localPosition.z) == Mathf.RoundToInt(this.m_targetZ))
				{
					this.m_moveToCallback();
					this.m_moveToCallback = null;
				}
			}
		}
		if (UIWindowManager.Singleton.IsVisible("UIFTUENew"))
		{
			return;
		}
		if (this.m_mapUI.UpdateBlocker())
		{
			return;
		}
		if (this.m_newStageMoveStartTime > 0f)
		{
			this.SetStageHelp(false);
			float elapsed = Timer.GetSysTimeSinceStartUp() - this.m_newStageMoveStartTime;
			GlobalVars.LockBackButton = true;
			if (HudManager.Instance != null)
			{
				HudManager.Instance.HideCollider();
			}
			// At 70% of HeadMoveTime (0.7 seconds) the stage reveal effect plays once for stage
			// and tutorial moves; the flag keeps it from repeating each frame.
			if (!this.m_hasplayStageEffect && elapsed > MapController.HeadMoveTime * 0.7f && (this.m_moveToType == MapController.MoveFlow.MoveToStage || this.m_moveToType == MapController.MoveFlow.StartMapFtue))
			{
				this.PlayStageDisplayEffect(this.m_newStageNumber);
			}
			if (elapsed > MapController.HeadMoveTime)
			{
				this.OnMoveHeadEnd(this.m_newStageNumber);
			}
			else
			{
				if (this.moveTo == null)
				{
					throw new Exception("moveTo is Null,stage=" + GlobalVars.CurStageNum);
				}
				// The offsets are added to both ends, so the head slides linearly between the two
				// marker points in the same pose it has when parked.
				Vector3 to = new Vector3(this.moveTo.position.x + this.HeadXOffset, this.moveTo.position.y + this.HeadYOffset, this.moveTo.position.z + this.HeadZOffset);
				Vector3 from = this.moveFrom.position;
				from.x += this.HeadXOffset;
				from.y += this.HeadYOffset;
				from.z += this.HeadZOffset;
				this.m_headTrans.position = Vector3.Lerp(from, to, elapsed / MapController.HeadMoveTime);
			}
		}
		else
		{
			this.m_mapUI.CheckPopUpWindow(this.m_moveToType);
			this.OnUpdate();
		}
	}

	/// <summary>
	/// Only sets m_startFtue; the tutorial actually opens on the next Update that gets past the
	/// popup check.
	/// </summary>
	public void StartMapFtue()
	{
		if (FtueManager.Instance == null)
		{
			return;
		}
		if (GlobalVars.UseFTUE)
		{
			FtueManager.Instance.LoadStageFtue(FtueType.Map);
		}
		if (FtueManager.Instance != null && FtueManager.Instance.HasFtue())
		{
			this.m_startFtue = true;
		}
		else
		{
			this.m_startFtue = false;
		}
	}

	/// <summary>
	/// Shows the tutorial steps already reached. When the last of them asks for it, the furthest
	/// open stage is opened after the tutorial closes.
	/// </summary>
	private void PopMapFtue()
	{
		if (FtueManager.Instance.CurrentFtue == null)
		{
			return;
		}
		List<FtueItem> arrivedFtue = FtueManager.Instance.CurrentFtue.GetArrivedFtue();
		if (arrivedFtue != null && arrivedFtue.Count > 0)
		{
			UIFTUENew ftueWindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
			if (ftueWindow == null)
			{
				ftueWindow = UIWindowManager.Singleton.GetUIWindow<UIFTUENew>();
			}
			FtueManager.Instance.ChangeUIParent(true);
			ftueWindow.LoadFtueData(arrivedFtue);
			if (arrivedFtue[arrivedFtue.Count - 1].camMoveBackOpenStage)
			{
				ftueWindow.ShowFTUE(delegate
				{
					this.ClickStage(LocalUser.Current.StageAvailableCount);
				});
			}
			else
			{
				ftueWindow.ShowFTUE(null);
			}
			HudManager.Instance.ShowMapItems();
		}
	}

	protected virtual void PlayStageDisplayEffect(int stage)
	{
		this.m_hasplayStageEffect = true;
	}

	/// <summary>
	/// Scrolls to a stage and stores an optional callback that Update runs once the camera arrives.
	/// Taps and drags are ignored until then. A stage in another area is loaded behind the loading
	/// screen and centred without the offset. A stage in the current area is approached with
	/// MAP_CAMERA_OFFSET added to z.
	/// </summary>
	public void MoveToStage(int stageNum, Action callback = null)
	{
		int stageIndex = this.GetIndexFromStageNum(stageNum);
		this.m_moveToCallback = callback;
		int destMapArea = this.GetMapAreaIndex(stageNum);
		if (destMapArea != this.m_curMapIndex)
		{
			UILoading.ShowLoading(delegate
			{
				this.ChangeMapArea(destMapArea, false);
				Vector3 v = this.m_mapStages[stageIndex].localPosition;
				this.CameraMoveTo(v, true);
				Timer.AddDelayFunc(0.5f, delegate
				{
					UILoading.HideLoading(null);
				});
			}, 0f, null);
		}
		else
		{
			Vector3 v = this.m_mapStages[stageIndex].localPosition;
			this.CameraMoveTo(v + this.MAP_CAMERA_OFFSET, true);
		}
	}

	/// <summary>
	/// Opens the stage behind the current blocker and saves the new count. It only prepares the
	/// head move; nothing moves until m_newStageMoveStartTime is set, for example by
	/// SetNewStageMoveStart. If the blocker was the area's last stage, for example blocker 30 with
	/// area end 30, the head heads for the next-area portal instead of stage 31.
	/// </summary>
	public void UnlockBlocker()
	{
		LocalUser.Current.StageAvailableCount++;
		DB.SetInt("StageAvailableCount", LocalUser.Current.StageAvailableCount);
		if (GameEnviroment.Instance.EnableTD && GlobalVars.TDAccount != null)
		{
			GlobalVars.TDAccount.SetLevel(LocalUser.Current.StageAvailableCount);
		}
		this.m_newStageNumber = LocalUser.Current.StageAvailableCount;
		this.m_mapUI.SetBlockerHidePointStart();
		if (this.m_newStageNumber - 1 != CapsConfig.MapAreaEndStageArray[this.m_curMapIndex])
		{
			this.moveFrom = this.m_currentBlockerTrans;
			this.moveTo = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber)];
			this.m_moveToType = MapController.MoveFlow.MoveToStage;
		}
		else
		{
			this.moveFrom = this.m_currentBlockerTrans;
			this.moveTo = this.m_portalToNextArea.transform;
			this.m_moveToType = MapController.MoveFlow.MoveToPortal;
		}
	}

	/// <summary>
	/// Starts a timed head move to stageNum at once by stamping the start time, then picks the
	/// path. Parked at a blocker, the head goes from the stage to its blocker. If the stage just
	/// passed the area end, it goes to the next-area portal. Otherwise it steps from the previous
	/// stage, or, for the first stage of a non-first area (stage 16 with ends {15, 35}), from the
	/// last-area portal.
	/// </summary>
	public void HeadMoveToStage(int stageNum)
	{
		if (stageNum == -1)
		{
			Debug.LogError("HeadMoveToStage: Stage num = -1");
		}
		this.m_helpParticle.SetActive(false);
		this.m_newStageNumber = stageNum;
		this.m_newStageMoveStartTime = Timer.GetSysTimeSinceStartUp();
		if (this.IsHeadStopInBlocker())
		{
			this.m_currentBlockerTrans = UIToolkits.FindComponent<Transform>(this.m_curMapAreaObj.transform, "Blocker" + stageNum);
			this.RefreshBlocker();
			this.moveFrom = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber)];
			this.moveTo = this.m_currentBlockerTrans;
			this.m_moveToType = MapController.MoveFlow.MoveToBlocker;
		}
		else if (this.m_newStageNumber - 1 == CapsConfig.MapAreaEndStageArray[this.m_curMapIndex])
		{
			this.moveFrom = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber - 1)];
			this.moveTo = this.m_portalToNextArea.transform;
			this.m_moveToType = MapController.MoveFlow.MoveToPortal;
		}
		else
		{
			if (this.m_curMapIndex > 0)
			{
				if (this.m_newStageNumber - CapsConfig.MapAreaEndStageArray[this.m_curMapIndex - 1] == 1)
				{
					this.moveFrom = this.m_portalToLastArea.transform;
					this.moveTo = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber)];
				}
				else
				{
					this.moveFrom = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber - 1)];
					this.moveTo = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber)];
				}
			}
			else
			{
				this.moveFrom = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber - 1)];
				this.moveTo = this.m_mapStages[this.GetIndexFromStageNum(this.m_newStageNumber)];
			}
			// Tutorial steps that have already been reached turn the arrival into a tutorial start
			// instead of opening the stage.
			if (FtueManager.Instance != null && FtueManager.Instance.CurrentFtue != null && FtueManager.Instance.CurrentFtue.GetArrivedFtue().Count > 0)
			{
				this.m_moveToType = MapController.MoveFlow.StartMapFtue;
			}
			else
			{
				this.m_moveToType = MapController.MoveFlow.MoveToStage;
			}
		}
		CloudLoginManager.Instance.RefreshFriendsNomination();
	}

	public virtual void OnHeadMoveToStage()
	{
	}

	/// <summary>
	/// Portals are refreshed first, then every slot up to the area's stage count, and finally
	/// riddle stages when they are enabled.
	/// </summary>
	public void RefreshMapStages()
	{
		this.RefreshPortals();
		for (int i = 0; i < this.m_mapStages.Length; i++)
		{
			if (i < this.m_curMapSize)
			{
				this.m_mapStages[i].gameObject.SetActive(true);
				this.RefreshStage(this.GetStageNumFromIndex(i));
			}
			else
			{
				this.m_mapStages[i].gameObject.SetActive(false);
			}
		}
		if (GameEnviroment.Instance.EnableRiddleStage && RiddleManager.Singleton != null)
		{
			RiddleManager.Singleton.RefreshStages();
		}
	}

	/// <summary>
	/// Hides the head unless the furthest open stage lies in this area. With a move pending, the
	/// camera jumps to the previous stage and the walk begins from there. Otherwise the head is
	/// placed straight on its blocker or stage and the camera jumps to it.
	/// </summary>
	public void RefreshMyHead()
	{
		int mapAreaIndex = this.GetMapAreaIndex(LocalUser.Current.StageAvailableCount);
		if (this.m_curMapIndex != mapAreaIndex)
		{
			this.m_headTrans.gameObject.SetActive(false);
		}
		else
		{
			this.m_headTrans.gameObject.SetActive(true);
			if (LocalUser.Current.NeedMoveHeadToNextStage == 1)
			{
				int indexFromStageNum = this.GetIndexFromStageNum(LocalUser.Current.StageAvailableCount - 1);
				this.CameraMoveTo(this.m_mapStages[indexFromStageNum].localPosition, false);
				this.HeadMoveToStage(LocalUser.Current.StageAvailableCount);
			}
			else
			{
				if (this.IsHeadStopInBlocker())
				{
					this.m_headTrans.position = this.m_currentBlockerTrans.position;
					this.m_headTrans.localPosition = new Vector3(this.m_headTrans.localPosition.x + this.HeadXOffset, this.m_headTrans.localPosition.y + this.HeadYOffset, this.m_headTrans.localPosition.z + this.HeadZOffset);
				}
				else
				{
					int indexFromStageNum2 = this.GetIndexFromStageNum(LocalUser.Current.StageAvailableCount);
					this.m_headTrans.position = this.m_mapStages[indexFromStageNum2].position;
					this.m_headTrans.localPosition = new Vector3(this.m_headTrans.localPosition.x + this.HeadXOffset, this.m_headTrans.localPosition.y + this.HeadYOffset, this.m_headTrans.localPosition.z + this.HeadZOffset);
				}
				this.CameraMoveTo(this.m_headTrans.localPosition, false);
			}
		}
	}

	/// <summary>
	/// The help particle marks the open stage only when that stage is in the shown area and the
	/// head is not parked at a blocker; in all other cases it is stopped and hidden.
	/// </summary>
	public void SetStageHelp(bool vis)
	{
		if (vis && this.GetMapAreaIndex(LocalUser.Current.StageAvailableCount) == this.m_curMapIndex && !this.IsHeadStopInBlocker())
		{
			this.m_helpParticle.SetActive(true);
			this.m_helpParticle.transform.position = this.m_mapStages[this.GetIndexFromStageNum(LocalUser.Current.StageAvailableCount)].position;
			this.m_helpParticle.transform.LocalPositionX(this.m_helpParticle.transform.localPosition.x + this.HeadXOffset);
			this.m_helpParticle.transform.localScale = new Vector3(1f, 1f, 1f);
			this.PlayLevelHelpParticle(true);
		}
		else
		{
			this.PlayLevelHelpParticle(false);
			this.m_helpParticle.SetActive(false);
		}
	}

	public void AddStagePartile(int stageNumber)
	{
		GameObject effect = UnityEngine.Object.Instantiate(Resources.Load("Effects/LevelOpenedEffect")) as GameObject;
		effect.transform.parent = this.m_mapStages[this.GetIndexFromStageNum(stageNumber)];
		effect.transform.localPosition = Vector3.zero;
		// X and y are 580 times Factor3D while z stays at 200, so only the on-screen size follows
		// the 3D scale factor.
		effect.transform.localScale = new Vector3(580f * BaseApplication.BaseSingleton.Factor3D, 580f * BaseApplication.BaseSingleton.Factor3D, 200f);
		effect.GetComponent<ParticleSystem>().Play(true);
	}

	public void OnRiddleClicked(int riddleNumber)
	{
		if (GlobalVars.UseSFX)
		{
			AudioController.Play("Button");
		}
		if (GameEnviroment.Instance.EnableRiddleStage)
		{
			RiddleManager.Singleton.OnRiddleStageClick(riddleNumber);
		}
	}

	/// <summary>
	/// Keys above 1000 are blocker rewards and use the blocker text; smaller keys get the
	/// stage-numbered text. Keys without an entry show nothing.
	/// </summary>
	public void OnClickReward(int stageNum)
	{
		LevelRewards levelRewards = null;
		if (this.m_levelRewardsMap.TryGetValue(stageNum, out levelRewards))
		{
			if (stageNum > 1000)
			{
				InGameNoticeManager.Instance.AddNotice(Localization.Get("RewardDescribeBlocker") + Localization.Get(levelRewards.describe), 1.5f);
			}
			else
			{
				InGameNoticeManager.Instance.AddNotice(string.Format(Localization.Get("RewardDescribeStage"), stageNum) + " " + Localization.Get(levelRewards.describe), 1.5f);
			}
		}
	}

	/// <summary>
	/// A stage number of 0 means the furthest open stage. With no hearts left, the no-hearts popup
	/// replaces the stage info, and the camera does not move.
	/// </summary>
	public void OnStageClicked(int stageNum = 0)
	{
		AudioController.Play("Button");
		if (stageNum == 0)
		{
			GlobalVars.CurStageNum = LocalUser.Current.StageAvailableCount;
		}
		else
		{
			GlobalVars.CurStageNum = stageNum;
		}
		if (!HeartManager.CanUseHeart())
		{
			UINoMoreHearts.ClickedStageNumber = GlobalVars.CurStageNum;
			LoginState.Instance.PopNoMoreHeart();
			return;
		}
		LoginState.Instance.PopUpStageInfo();
		this.MoveToStage(GlobalVars.CurStageNum, null);
	}

	/// <summary>
	/// Changes area first (a no-op when already shown) so the stage slot exists, then checks
	/// hearts, opens stage info and eases the camera to the stage.
	/// </summary>
	public void ClickStage(int stageNumber)
	{
		if (GlobalVars.UseSFX)
		{
			AudioController.Play("Button");
		}
		this.ChangeMapArea(this.GetMapAreaIndex(stageNumber), false);
		if (!HeartManager.CanUseHeart())
		{
			LoginState.Instance.PopNoMoreHeart();
			return;
		}
		GlobalVars.CurStageNum = stageNumber;
		LoginState.Instance.PopUpStageInfo();
		int indexFromStageNum = this.GetIndexFromStageNum(stageNumber);
		this.CameraMoveTo(this.m_mapStages[indexFromStageNum].localPosition, true);
	}

	/// <summary>
	/// Reads the blocker stage from the current blocker's name after "Blocker" (Blocker30 gives 30)
	/// and records its position in BlockLevelArray. The stars earned on all open stages are then
	/// summed; too few stars opens the blocker window, enough opens the completion window.
	/// </summary>
	public void OnBlockerClicked()
	{
		if (this.m_currentBlockerTrans == null)
		{
			return;
		}
		int blockStage = Convert.ToInt32(this.m_currentBlockerTrans.name.Substring(7));
		GlobalVars.CurBlockerIndex = Array.IndexOf(CapsConfig.BlockLevelArray, blockStage);
		GlobalVars.CurStageNum = CapsConfig.BlockLevelArray[GlobalVars.CurBlockerIndex];
		AudioController.Play("Button");
		this.CameraMoveTo(this.m_currentBlockerTrans.localPosition, true);
		int stars = LocalUser.Current.StageStars.Take(LocalUser.Current.StageAvailableCount).Sum();
		if (stars < CapsConfig.BlockStarsArray[GlobalVars.CurBlockerIndex])
		{
			GlobalVars.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIBlocker>());
		}
		else
		{
			GlobalVars.SetPopWindowInMap(UIWindowManager.Singleton.GetUIWindow<UIBlockComplete>());
		}
	}

	public void SetMySocialHead(Texture2D texture)
	{
		UIToolkits.FindComponent<Component>(this.m_headTrans, "MySocialHead").gameObject.SetActive(true);
		UIToolkits.FindComponent<Component>(this.m_headTrans, "Headloading").gameObject.SetActive(false);
		GameObject socialHead3d = UIToolkits.FindComponent<Component>(this.m_headTrans, "SocialHead3d").gameObject;
		socialHead3d.SetActive(true);
		socialHead3d.GetComponent<Renderer>().material.mainTexture = texture;
	}

	/// <summary>
	/// Records the target z and finger height when a swipe begins, so OnDrag moves relative to
	/// where the scroll stood.
	/// </summary>
	public void OnDragStart(Gesture gesture)
	{
		if (this.m_moveToCallback != null)
		{
			return;
		}
		this.startZ = this.m_targetZ;
		this.fingerStartY = gesture.position.y;
	}

	/// <summary>
	/// Finger travel is rescaled by Height / Screen.height and damped by 0.4, then subtracted from
	/// the start z and clamped. For example, with Height 1280 on a 640-pixel screen, a 100-pixel
	/// upward swipe moves the target back by 100 × 2 × 0.4 = 80.
	/// </summary>
	public void OnDrag(Gesture gesture)
	{
		if (this.m_moveToCallback != null)
		{
			return;
		}
		if (CameraEffectManager.Singleton.Blured || this.m_moveToType != MapController.MoveFlow.None)
		{
			return;
		}
		float offset = gesture.position.y - this.fingerStartY;
		offset = offset * BaseApplication.BaseSingleton.Height / Screen.height;
		offset *= 0.4f;
		float targetZ = this.startZ - offset;
		if (targetZ > this.m_endPos)
		{
			targetZ = this.m_endPos;
		}
		if (targetZ < this.m_startPos)
		{
			targetZ = this.m_startPos;
		}
		this.m_targetZ = targetZ;
	}

	/// <summary>
	/// Only z is used, clamped to the area's scroll range. With bLerp false the camera jumps there;
	/// otherwise Update eases toward it.
	/// </summary>
	public void CameraMoveTo(Vector3 pos, bool bLerp)
	{
		float z = pos.z;
		if (z > this.m_endPos)
		{
			z = this.m_endPos;
		}
		if (z < this.m_startPos)
		{
			z = this.m_startPos;
		}
		this.m_targetZ = z;
		if (!bLerp)
		{
			this.cameraTarget.LocalPositionZ(this.m_targetZ);
		}
	}

	/// <summary>
	/// The head stops at a blocker when the furthest open stage is in the shown area, the finished
	/// count is a blocker level and equals the open count (the blocker isn't passed yet), and that
	/// stage isn't the game's last.
	/// </summary>
	public bool IsHeadStopInBlocker()
	{
		int mapAreaIndex = this.GetMapAreaIndex(LocalUser.Current.StageAvailableCount);
		if (mapAreaIndex != this.m_curMapIndex)
		{
			return false;
		}
		bool isBlockerStage = false;
		for (int i = 0; i < CapsConfig.BlockLevelArray.Length; i++)
		{
			if (LocalUser.Current.FinishedStageCount == CapsConfig.BlockLevelArray[i])
			{
				isBlockerStage = true;
				break;
			}
		}
		if (!isBlockerStage)
		{
			return false;
		}
		return LocalUser.Current.FinishedStageCount == LocalUser.Current.StageAvailableCount && LocalUser.Current.FinishedStageCount != CapsConfig.TotalStageCount;
	}

	public static bool IsBlockerLevel(int buttonStageNum)
	{
		return Array.IndexOf(CapsConfig.BlockLevelArray, buttonStageNum) > -1;
	}

	/// <summary>
	/// Builds or updates the group of friend heads at one stage. It needs a successful login and at
	/// least one friend. The stage the player stands on shows no friend group, and a stage without
	/// friends has its group hidden. Groups are kept in m_SocialHeadsMap and reused, and at most
	/// nine heads are shown per stage.
	/// </summary>
	public void RefreshFriendHeads(int stage)
	{
		if (CloudLoginManager.Instance.CurrLoginState != KiiLoginState.LoginSuccess)
		{
			return;
		}
		if (CloudLoginManager.Instance.CurrentUser.Friends.Count == 0)
		{
			return;
		}
		if (stage == LocalUser.Current.StageAvailableCount)
		{
			if (this.m_SocialHeadsMap.ContainsKey(stage))
			{
				this.m_SocialHeadsMap[stage].gameObject.SetActive(false);
			}
			return;
		}
		List<CloudFriendData> friends = (from p in CloudLoginManager.Instance.CurrentUser.Friends
		where p.AvailabeStage == stage
		select p).ToList();
		if (friends.Count == 0)
		{
			if (this.m_SocialHeadsMap.ContainsKey(stage))
			{
				this.m_SocialHeadsMap[stage].gameObject.SetActive(false);
			}
			return;
		}
		Transform headsTrans = null;
		Vector3 stagePos = this.m_mapStages[this.GetIndexFromStageNum(stage)].position;
		if (this.m_SocialHeadsMap.ContainsKey(stage))
		{
			headsTrans = this.m_SocialHeadsMap[stage];
		}
		else
		{
			headsTrans = UIToolkits.Instantiate(this.m_socialHeadItem.gameObject).transform;
			headsTrans.gameObject.SetActive(true);
			headsTrans.parent = this.m_curMapAreaObj.transform;
			this.m_SocialHeadsMap.Add(stage, headsTrans);
		}
		headsTrans.gameObject.SetActive(true);
		headsTrans.position = stagePos;
		headsTrans.localPosition = new Vector3(headsTrans.localPosition.x + this.HeadXOffset, headsTrans.localPosition.y + this.HeadYOffset, headsTrans.localPosition.z + this.HeadZOffset);
		int headCount = (friends.Count <= 9) ? friends.Count : 9;
		for (int i = 0; i < 9; i++)
		{
			Transform headTrans = UIToolkits.FindComponent<Transform>(headsTrans, "SocialHead" + i);
			if (i < headCount)
			{
				headTrans.LocalPositionX(headTrans.localPosition.x + i * 0.3f);
				CloudFriendData headData = friends[i];
				TransformDataManager.Instance.SetTransData(headTrans, headData);
				headTrans.gameObject.SetActive(true);
				Transform renderFile = UIToolkits.FindComponent<Transform>(headTrans, "SocialHead3d");
				Transform loading = UIToolkits.FindComponent<Transform>(headTrans, "HeadLoading");
				MeshAtlas meshAtlas = UIToolkits.FindComponent<MeshAtlas>(headTrans, "CloudHead");
				Renderer netImg = renderFile.GetComponent<Renderer>();
				int mapIndex = this.CurrentMapIndex;
				// A head URL without "http" is taken as a built-in head sprite suffix, with Head1
				// when it is empty; only real URLs are downloaded.
				if (string.IsNullOrEmpty(headData.HeadUrl) || !headData.HeadUrl.Contains("http"))
				{
					meshAtlas.gameObject.SetActive(true);
					loading.gameObject.SetActive(false);
					if (!string.IsNullOrEmpty(headData.HeadUrl))
					{
						meshAtlas.spriteName = "Head" + headData.HeadUrl;
					}
					else
					{
						meshAtlas.spriteName = "Head1";
					}
					netImg.material.mainTexture = null;
				}
				else
				{
					renderFile.gameObject.SetActive(true);
					loading.gameObject.SetActive(true);
					CloudLoginManager.Instance.DownLoadHead(headData.HeadUrl, delegate(Texture2D img)
					{
						// The captured area index drops downloads that finish after the map
						// switched area, when these heads have already been destroyed.
						if (mapIndex == this.CurrentMapIndex)
						{
							loading.gameObject.SetActive(false);
							netImg.material.mainTexture = img;
						}
					});
				}
			}
			else
			{
				headTrans.gameObject.SetActive(false);
			}
		}
	}

	public virtual void ShowStageEffect(int num)
	{
	}

	public virtual TimeNumber3D RefreshRiddleStage(Transform parent, int level)
	{
		parent.DestroyChildren();
		return null;
	}

	public virtual void RefreshRiddleFTUE(Transform riddle, int stage)
	{
	}

	/// <summary>
	/// Base version starts or stops the help particle; subclasses may replace how it plays.
	/// </summary>
	protected virtual void PlayLevelHelpParticle(bool b)
	{
		if (b)
		{
			this.m_helpParticle.GetComponent<ParticleSystem>().Play(true);
		}
		else
		{
			this.m_helpParticle.GetComponent<ParticleSystem>().Stop();
		}
	}

	/// <summary>
	/// Starts the timed head move toward the target prepared by UnlockBlocker or HeadMoveToStage.
	/// </summary>
	public void SetNewStageMoveStart()
	{
		this.m_newStageMoveStartTime = Timer.GetSysTimeSinceStartUp();
	}

	public static MapController Instance;

	private TweenPosition m_camMoveTween;

	/// <summary>
	/// Added to a stage's position when scrolling to it within the shown area, which puts the
	/// camera 25 units further along z.
	/// </summary>
	private readonly Vector3 MAP_CAMERA_OFFSET = new Vector3(0f, 0f, 25f);

	/// <summary>
	/// Near scroll limit for the camera's z; ChangeMapArea replaces it per area.
	/// </summary>
	private float m_startPos = -150f;

	/// <summary>
	/// Far scroll limit for the camera's z; ChangeMapArea replaces it per area.
	/// </summary>
	private float m_endPos = 240f;

	/// <summary>
	/// Z the camera eases toward in Update; drags and CameraMoveTo set it.
	/// </summary>
	private float m_targetZ = 61f;

	/// <summary>
	/// Stage the head is heading for; -1 when no move is pending.
	/// </summary>
	private int m_newStageNumber;

	/// <summary>
	/// Time the head move started; values above 0 mean a move is running, and OnMoveHeadEnd resets
	/// it to 0.
	/// </summary>
	private float m_newStageMoveStartTime;

	private bool m_prepareStageMove;

	/// <summary>
	/// Start and end markers of the current head move; OnMoveHeadEnd clears both after the arrival
	/// action.
	/// </summary>
	private Transform moveFrom;

	protected Transform moveTo;

	private Transform m_bird;

	/// <summary>
	/// Why the head or camera is moving; it decides what happens on arrival and blocks taps and
	/// drags while not None.
	/// </summary>
	private MapController.MoveFlow m_moveToType;

	/// <summary>
	/// Parsed reward table: stage keys for stage rewards, blocker stage + 1000 for blocker rewards.
	/// </summary>
	private Dictionary<int, LevelRewards> m_levelRewardsMap = new Dictionary<int, LevelRewards>();

	/// <summary>
	/// Reward boards shown in the current area, under the same keys; cleared on area change because
	/// the boards are destroyed with the area.
	/// </summary>
	private Dictionary<int, GameObject> m_levelRewardsObjMap = new Dictionary<int, GameObject>();

	private TweenAlpha m_mapNearTweener;

	private TweenAlpha m_mapFogTweener;

	private Animation m_birdAnim;

	/// <summary>
	/// Offsets added wherever the head, friend heads or help particle are placed on a marker;
	/// subclasses set them.
	/// </summary>
	protected float HeadYOffset;

	protected float HeadZOffset;

	protected float HeadXOffset;

	private GameObject m_levelRewardsObjInstance;

	/// <summary>
	/// Blocker the head is parked at or walking to; null after a stage move ends.
	/// </summary>
	protected Transform m_currentBlockerTrans;

	private MapUI m_mapUI;

	private bool bActive;

	protected GameObject m_helpParticle;

	/// <summary>
	/// Stage button transforms of the current area, ordered by slot; slot i holds
	/// GetStageNumFromIndex(i).
	/// </summary>
	protected Transform[] m_mapStages;

	private Transform m_portalToNextArea;

	private Transform m_portalToNextAreaEffect;

	private Transform m_portalToLastArea;

	protected GameObject m_map3DObj;

	private Transform m_stageBtnsTrans;

	private Transform m_socialHeadsTrans;

	private Transform m_socialHeadItem;

	public Camera m_camera3D;

	private Camera m_cameraUI;

	private Transform m_headTrans;

	private MeshAtlas m_headCloud;

	private MeshAtlas m_headPlayer;

	private Transform cameraTarget;

	/// <summary>
	/// Length of a head move in seconds; the stage effect plays at 70% of it.
	/// </summary>
	private static readonly float HeadMoveTime = 1f;

	private AnimationCurve m_stageAnim;

	protected GameObject m_curMapAreaObj;

	private int m_curMapIndex;

	/// <summary>
	/// Number of stages in the shown area, taken from the end-stage table.
	/// </summary>
	private int m_curMapSize;

	private bool m_startFtue;

	private bool m_hasplayStageEffect;

	/// <summary>
	/// Run once when the camera reaches its target; while it is set, taps and drags are ignored.
	/// </summary>
	private Action m_moveToCallback;

	private float startZ;

	private float fingerStartY;

	/// <summary>
	/// Friend-head groups of the current area, keyed by stage and cleared on area change.
	/// </summary>
	private Dictionary<int, Transform> m_SocialHeadsMap = new Dictionary<int, Transform>();

	/// <summary>
	/// Purpose of the running move; OnMoveHeadEnd acts on it, and FlyBird gives the camera to the
	/// intro tween.
	/// </summary>
	public enum MoveFlow
	{
		None,
		MoveToStage,
		MoveToBlocker,
		MoveToPortal,
		StartMapFtue,
		FlyBird
	}

	/// <summary>
	/// State passed to RefreshCurrentBlocker: not yet reached, currently openable, or already
	/// passed.
	/// </summary>
	protected enum BlockerState
	{
		UnReached,
		Available,
		Passed
	}
}
