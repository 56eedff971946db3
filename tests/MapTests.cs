/*
 * Checks the stage map after a QQ sign-in: point sprites, the player's head, area paging, swipes
 * and camera bounds. It also covers taps on stages, rewards, blockers and portals, and the
 * friends' heads. Each body calls SignIn, which writes a cloud save with the given progress, sets
 * local DB keys, boots as an Android ysdk device and clicks through to the map, returning
 * MapController.Instance. Small helpers read a button's point sprite, the in-game notice text and
 * the camera target's z position.
 */
using System.IO;
using System.Linq;
using HedgehogTeam.EasyTouch;
using StandIn;
using UnityEngine;
using Xunit;
using static Game;

public class MapTests
{
	/// <summary>
	/// Signs in with QQ on an Android ysdk device whose save owns both pets, as the example does, and
	/// lands on the map: the cloud holds the account's progress, friends "u2", "u3" (among users) and
	/// its usual flags unless flags is given.
	/// </summary>
	internal static MapController SignIn(int available, int finished, int stars, string users = "", string flags = null, int needMove = 0)
	{
		// Builds 20 per-stage values: stars for the first finished stages and 0 after. For
		// example, finished 4 and stars 2 give "2,2,2,2" followed by sixteen zeros, used for both
		// Stars and Scores.
		string perStage = string.Join(",", Enumerable.Range(1, 20).Select(i => i <= finished ? stars : 0));
		Directory.CreateDirectory(EngineHost.DataPath);
		// users is appended raw after the player's object inside the Users array, so a non-empty
		// value must start with a comma. flags, when given, is spliced in as raw JSON.
		File.WriteAllText(CloudServer.FilePath, "{" + (flags == null ? "" : "\"Flags\":" + flags + ",") + "\"Users\":[{\"UserId\":\"u1\",\"Account\":\"qq_player\",\"AvailabeStage\":"
			+ available + ",\"FinishedStageCount\":" + finished + ",\"Stars\":[" + perStage + "],\"Scores\":[" + perStage + "],\"FriendIds\":[\"u2\",\"u3\"]}" + users + "]}");
		DB.SetString("MyPets", "1,1,2,1");
		// A needMove of 1 is what the head-walk test relies on to move the head on arrival. That
		// test later expects the key back at 0.
		DB.SetInt("NeedMoveHeadToNextStage", needMove);
		Application.platform = RuntimePlatform.Android;
		Device.SdkName = "ysdk";
		Game.Boot();
		// Three seconds of run time after each click let the sign-in finish and the map load.
		UIHost.Click("QQBtn");
		EngineHost.Run(3f);
		UIHost.Click("OKBtn");
		EngineHost.Run(3f);
		return MapController.Instance;
	}

	/// <summary>
	/// The number is the button slot in the current area, not the stage number. After moving to
	/// area 1, Point(1) shows stage 11.
	/// </summary>
	static string Point(int button) => GameObject.Find("StageButtons/Stage" + button + "/Point").GetComponent<MeshAtlas>().spriteName;

	static string Notice() => GameObject.Find("InGameNoticeManager/NoticeLabel").GetComponent<UILabel>().text;

	static float CameraZ() => GameObject.Find("CameraTarget").transform.localPosition.z;

	[Fact]
	public void MapShowsAreaStagesHeadAndMarkers() => Sandbox.Run(nameof(MapShowsAreaStagesHeadAndMarkers_Body));

	static void MapShowsAreaStagesHeadAndMarkers_Body()
	{
		// With 5 available and 4 finished at 2 stars, stages 1 to 4 show two stars and stage 5
		// shows the zero-star hard sprite. Stage 6 is not open and has no number. The head's
		// expected position is a stage position plus the (2.2, 5, 6) offset also used in the
		// head-walk test.
		MapController map = SignIn(5, 4, 2);

		Assert.Equal(0, map.CurrentMapIndex);
		Assert.Equal(new[] { "MapPointStar2", "MapPointStar2", "MapPointStar0_hard", "MapPoint_NotOpen" }, new[] { Point(1), Point(4), Point(5), Point(6) });
		Assert.Equal(5, GameObject.Find("Stage5/Number").GetComponent<StageNumber3D>().StageNum);
		Assert.Null(GameObject.Find("Stage6/Number"));
		Assert.Equal(new Vector3(-1f + 2.2f, 2f + 5f, 100f + 6f), GameObject.Find("HeadObj").transform.localPosition);
		Assert.NotNull(GameObject.Find("Reward1010/StageRewardBoard"));
		Assert.Null(GameObject.Find("Reward4"));
		Assert.Null(GameObject.Find("PortalToNextArea"));
	}

	[Fact]
	public void SwipeScrollsTheCameraWithinTheArea() => Sandbox.Run(nameof(SwipeScrollsTheCameraWithinTheArea_Body));

	static void SwipeScrollsTheCameraWithinTheArea_Body()
	{
		SignIn(5, 4, 2);
		float z = CameraZ();

		// A -100 swipe moves z by 100 × 1136 / 1280 × 0.4 = 35.5. The larger swipes stop at the
		// area bounds 200 and 20.
		EasyTouch.Swipe(-100f);
		EngineHost.Run(3f);
		Assert.Equal(z + 100f * 1136f / 1280f * 0.4f, CameraZ(), 1);
		EasyTouch.Swipe(-5000f);
		EngineHost.Run(3f);
		Assert.Equal(200f, CameraZ(), 1);
		EasyTouch.Swipe(5000f);
		EngineHost.Run(3f);
		Assert.Equal(20f, CameraZ(), 1);
	}

	[Fact]
	public void TapsOpenStageInfoNoHeartsNoticeAndPortals() => Sandbox.Run(nameof(TapsOpenStageInfoNoHeartsNoticeAndPortals_Body));

	static void TapsOpenStageInfoNoHeartsNoticeAndPortals_Body()
	{
		// Twelve available and eleven finished put the map in area 1. The info window shows stage
		// 11 after these taps. Once the five hearts are used, Stage2 shows the no-hearts window
		// for stage 12, that button's stage in area 1.
		MapController map = SignIn(12, 11, 3);
		Assert.Equal(1, map.CurrentMapIndex);

		EasyTouch.TouchObject("Stage1");
		EngineHost.Run(1f);
		EasyTouch.TouchObject("Stage2");
		Assert.True(Shown<UIStageInfo>());
		Assert.Equal(11, GlobalVars.CurStageNum);
		UIHost.Click("CloseBtn");
		for (int i = 0; i < 5; i++)
			HeartManager.UseHeart();
		EasyTouch.TouchObject("Stage2");
		EngineHost.Run(1f);
		Assert.True(Shown<UINoMoreHearts>());
		Assert.Equal(12, UINoMoreHearts.ClickedStageNumber);
		UIHost.Click("CloseBtn");

		EasyTouch.TouchObject("StageRewardBoard");
		EngineHost.Run(1f);
		Assert.Equal(Localization.Get("RewardDescribeBlocker") + Localization.Get("LevelRewardChest"), Notice());

		// Each portal switches the area, 1 to 0 and back, after three seconds of travel.
		EasyTouch.TouchObject("PortalToLastArea");
		EngineHost.Run(3f);
		Assert.Equal(0, map.CurrentMapIndex);
		EasyTouch.TouchObject("PortalToNextArea");
		EngineHost.Run(3f);
		Assert.Equal(1, map.CurrentMapIndex);
	}

	[Fact]
	public void HeadWalksToTheNewStageAndOpensIt() => Sandbox.Run(nameof(HeadWalksToTheNewStageAndOpensIt_Body));

	static void HeadWalksToTheNewStageAndOpensIt_Body()
	{
		// After arrival and three more seconds, the head has walked to stage 3, the move flag is
		// back to 0 and stage 3's info window is open.
		SignIn(3, 2, 3, needMove: 1);
		EngineHost.Run(3f);

		Assert.Equal(0, DB.GetInt("NeedMoveHeadToNextStage"));
		Assert.Equal(new Vector3(-5f + 2.2f, 2f + 5f, 60f + 6f), GameObject.Find("HeadObj").transform.localPosition);
		Assert.True(Shown<UIStageInfo>());
		Assert.Equal(3, GlobalVars.CurStageNum);
	}

	[Fact]
	public void PassedBlockerUnlocksAndHeadWalksToTheNextArea() => Sandbox.Run(nameof(PassedBlockerUnlocksAndHeadWalksToTheNextArea_Body));

	static void PassedBlockerUnlocksAndHeadWalksToTheNextArea_Body()
	{
		// All ten stages of area 0 are finished, so stage 11 waits behind Blocker10. Confirming
		// the blocker-complete window raises the available count to 11. Six seconds later the map
		// is in area 1, whose first button shows an unplayed stage.
		MapController map = SignIn(10, 10, 3);

		EasyTouch.TouchObject("Blocker10");
		EngineHost.Run(1f);
		Assert.True(Shown<UIBlockComplete>());
		UIHost.Click("OKBtn");
		EngineHost.Run(6f);

		Assert.Equal(11, DB.GetInt("StageAvailableCount"));
		Assert.Equal(1, map.CurrentMapIndex);
		Assert.Equal("MapPointStar0", Point(1));
	}

	[Fact]
	public void FriendsStandOnTheirStagesAndFanOutOnTap() => Sandbox.Run(nameof(FriendsStandOnTheirStagesAndFanOutOnTap_Body));

	static void FriendsStandOnTheirStagesAndFanOutOnTap_Body()
	{
		// Lily has HeadUrl "2" and gets Head2, while Tom has none and gets Head1. No third head
		// exists. Both stand on stage 3. Tapping the first head gives a notice with Lily, 3 and 6,
		// her stage and her star sum, and lifts the second head to y 1.
		SignIn(5, 4, 2, ",{\"UserId\":\"u2\",\"DisplayName\":\"Lily\",\"HeadUrl\":\"2\",\"AvailabeStage\":3,\"Stars\":[3,3]},{\"UserId\":\"u3\",\"DisplayName\":\"Tom\",\"AvailabeStage\":3,\"Stars\":[1]}");

		Assert.Equal("Head2", GameObject.Find("SocialHead0/CloudHead").GetComponent<MeshAtlas>().spriteName);
		Assert.Equal("Head1", GameObject.Find("SocialHead1/CloudHead").GetComponent<MeshAtlas>().spriteName);
		Assert.Null(GameObject.Find("SocialHead2"));
		EasyTouch.TouchObject("SocialHead0");
		EngineHost.Run(1f);
		Assert.Equal(string.Format(Localization.Get("NoticeFriendInMap"), "Lily", 3, 6), Notice());
		Assert.Equal(1f, GameObject.Find("SocialHead1").transform.localPosition.y);
	}

	[Fact]
	public void AreaAndButtonIndexRulesAtAreaEdges() => Sandbox.Run(nameof(AreaAndButtonIndexRulesAtAreaEdges_Body));

	static void AreaAndButtonIndexRulesAtAreaEdges_Body()
	{
		MapController map = SignIn(5, 4, 2);

		// Areas hold ten stages: 1–10 map to area 0 and 11–20 to area 1, while 21 gives 0 here.
		// The button index is (stage − 1) mod 10. Converting back uses the current area, so index
		// 0 is stage 1, and stage 11 after ChangeMapArea(1).
		Assert.Equal(new[] { 0, 0, 1, 1, 0 }, new[] { 1, 10, 11, 20, 21 }.Select(map.GetMapAreaIndex));
		Assert.Equal(new[] { 0, 9, 0, 9 }, new[] { 1, 10, 11, 20 }.Select(map.GetIndexFromStageNum));
		Assert.Equal(new[] { 1, 10 }, new[] { 0, 9 }.Select(map.GetStageNumFromIndex));
		map.ChangeMapArea(1);
		Assert.Equal(new[] { 11, 20 }, new[] { 0, 9 }.Select(map.GetStageNumFromIndex));
	}

	[Fact]
	public void HeadStopsAtBlockerAndBlockerStatesFollowProgress() => Sandbox.Run(nameof(HeadStopsAtBlockerAndBlockerStatesFollowProgress_Body));

	static void HeadStopsAtBlockerAndBlockerStatesFollowProgress_Body()
	{
		// At 10 available and 10 finished, the head stops at Blocker10, whose collider is on and
		// which opens the blocker window.
		MapController map = SignIn(10, 10, 2);
		GameObject blocker = GameObject.Find("Blocker10");

		Assert.True(map.IsHeadStopInBlocker());
		Assert.True(blocker.GetComponent<BoxCollider>().enabled);
		Assert.NotNull(GameObject.Find("Blocker10/Point"));
		EasyTouch.TouchObject("Blocker10");
		Assert.True(Shown<UIBlocker>());
		UIHost.Click("CloseBtn");

		LocalUser user = LocalUser.Current;
		// IsHeadStopInBlocker follows the counts at once, but the blocker objects change only
		// after RefreshBlocker. At 5 and 5 the refresh disables the collider and removes Point. At
		// 11 and 10 it hides the blocker and shows Blocker10Passed.
		user.FinishedStageCount = user.StageAvailableCount = 5;
		Assert.False(map.IsHeadStopInBlocker());
		map.RefreshBlocker();
		Assert.False(blocker.GetComponent<BoxCollider>().enabled);
		Assert.Null(GameObject.Find("Blocker10/Point"));
		Assert.Null(GameObject.Find("Blocker10Passed"));

		user.StageAvailableCount = 11;
		user.FinishedStageCount = 10;
		Assert.False(map.IsHeadStopInBlocker());
		map.RefreshBlocker();
		Assert.False(blocker.activeSelf);
		Assert.NotNull(GameObject.Find("Blocker10Passed"));
	}

	[Fact]
	public void CameraMoveToClampsToTheArea() => Sandbox.Run(nameof(CameraMoveToClampsToTheArea_Body));

	static void CameraMoveToClampsToTheArea_Body()
	{
		MapController map = SignIn(5, 4, 2);

		// z is clamped to 20 through 200, and a value inside, such as 77, is kept as given.
		map.CameraMoveTo(new Vector3(0f, 0f, 500f), false);
		Assert.Equal(200f, CameraZ());
		map.CameraMoveTo(new Vector3(0f, 0f, -500f), false);
		Assert.Equal(20f, CameraZ());
		map.CameraMoveTo(new Vector3(0f, 0f, 77f), false);
		Assert.Equal(77f, CameraZ());
	}

	[Fact]
	public void LevelRewardsSkipCommentsAndBlankLines() => Sandbox.Run(nameof(LevelRewardsSkipCommentsAndBlankLines_Body));

	static void LevelRewardsSkipCommentsAndBlankLines_Body()
	{
		// The shipped reward file must contain comment and blank lines, so the reward checks below
		// show that loading skips them.
		string[] lines = File.ReadAllLines(Path.Combine(System.AppContext.BaseDirectory, "Resources", "LevelRewards.txt"));
		Assert.Contains(lines, l => l.StartsWith("//"));
		Assert.Contains(lines, l => l.Length == 0);
		MapController map = SignIn(2, 1, 3);

		// Stage 4's board gives the stage notice with the coins text and a coin sprite, while
		// board 1010 keeps the chest sprite.
		map.OnClickReward(4);
		EngineHost.Run(0.1f);
		Assert.Equal(string.Format(Localization.Get("RewardDescribeStage"), 4) + " " + Localization.Get("LevelRewardCoins"), Notice());
		Assert.Equal("StageRewardCoin", GameObject.Find("Reward4/StageRewardBoard").GetComponent<MeshAtlas>().spriteName);
		Assert.Equal("StageRewardChest", GameObject.Find("Reward1010/StageRewardBoard").GetComponent<MeshAtlas>().spriteName);
	}
}
