/*
 * Tests the profile card for the signed-in player and for other users seeded into the cloud file
 * through ToMap. Each test body runs inside Sandbox.Run, so ToMap, Tap and SetDay, brought in
 * through the static imports, act on a fresh game. The helpers read what is on screen. ShownText
 * takes the last active object with a name, Tiles collects the active pet tiles, and Cloud parses
 * the stored cloud record so edits can be checked where they were saved. ShowUser opens a card by
 * id and lets one second of engine time run before anything is read.
 */
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Newtonsoft.Json;
using StandIn;
using UnityEngine;
using Xunit;
using static RewardTests;
using static Game;

public class ProfileTests
{
	/// <summary>
	/// Alice is the only seeded other user. Tests derive variants from this JSON by string
	/// replacement, such as a new id, head string or pet list, so every substring they replace must
	/// stay in it exactly as written here.
	/// </summary>
	const string Alice = "{\"UserId\":\"u200001\",\"NumberId\":200001,\"UserType\":1,\"DisplayName\":\"Alice\",\"HeadUrl\":\"3\",\"AvailabeStage\":7,\"Stars\":[3,3,2],\"ChallengeReputation\":50,\"ChallengeFriendPoint\":7,\"Sentiment\":5,\"Pets\":\"1,3,2,2\",\"PetInChallenge\":\"2\"}";

	static UIUserInfo Info => UIWindowManager.Singleton.GetUIWindow<UIUserInfo>();

	/// <summary>
	/// Last picks the latest of several objects that share a name, and only active ones count. Last
	/// throws when none matches, which fails the test.
	/// </summary>
	static string ShownText(string name) => EngineHost.AllObjects.Last(o => o.name == name && o.activeInHierarchy).GetComponent<UILabel>().text;

	/// <summary>
	/// Tiles come back in scene order, and assertions compare that order against the expected
	/// sprite names.
	/// </summary>
	static UISprite[] Tiles() => EngineHost.AllObjects.Where(o => o.name == "Pet1Btn" && o.activeInHierarchy).Select(o => o.GetComponent<UISprite>()).ToArray();

	static UISprite Head() => Info.GetChildComponent<UISprite>("BeforeLoadingImg");

	static void ShowUser(string id)
	{
		Info.ShowDetailsByUserId(id);
		// One second of engine time lets the card fill in before assertions read it.
		EngineHost.Run(1f);
	}

	static CloudGameUser Cloud(string id) => JsonConvert.DeserializeObject<CloudGameUser>(CloudServer.GetUser(id));

	[Fact] public void OwnProfileAndRename() => Sandbox.Run(nameof(OwnProfileAndRename_Body));
	static void OwnProfileAndRename_Body()
	{
		// TalvaTraId is set before ToMap boots the game. With no seeded users, the own card is
		// then expected to show id 100001 and stage 1.
		DB.SetString("TalvaTraId", "qq_player");
		ToMap();
		Tap("SocialBtn");
		Assert.True(Info.Visible);
		Assert.Equal("ID:100001", ShownText("UserID"));
		Assert.Equal("1", ShownText("StageNum"));
		Assert.Equal("获得赞:0", ShownText("UserPraise"));
		Assert.Equal("我的店员", ShownText("UserTitle"));
		Assert.Equal("Head1", Head().spriteName);
		// With no pets, each of the two tiles is expected to show the locked sprite, and the own
		// card hides the praise button.
		Assert.Equal(new[] { "UserUnLock", "UserUnLock" }, Tiles().Select(t => t.spriteName));
		Assert.False(Info.GetChildComponent<Transform>("GoodJobBtn").gameObject.activeSelf);
		Tap("EditNameBtn");
		UIHost.Type("NameInput", "Neo");
		Tap("OKBtn");
		// The new name is checked first in the cloud record under the player's id, then on the
		// card that stays open.
		Assert.Equal("Neo", Cloud("u100001").DisplayName);
		Assert.True(Info.Visible);
		Assert.Equal("Neo", ShownText("UserName"));
	}

	[Fact] public void OtherProfilePraise() => Sandbox.Run(nameof(OtherProfilePraise_Body));
	static void OtherProfilePraise_Body()
	{
		ToMap("[" + Alice + "]");
		ShowUser("u200001");
		// Eight labels are read into one string. The 8 equals Alice's Stars 3+3+2, while 7, 50, 7
		// and 5 match AvailabeStage, ChallengeReputation, ChallengeFriendPoint and Sentiment.
		Assert.Equal("Alice ID:200001 8 7 50 7 获得赞:5 他的店员", string.Join(" ", new[] { "UserName", "UserID", "StartNum", "StageNum", "ReputationNum", "PetPointNum", "UserPraise", "UserTitle" }.Select(ShownText)));
		Assert.Equal("Head3", Head().spriteName);
		// Pets "1,3,2,2" yields two tiles, and the first shows level 3 on its PetLevel label.
		Assert.Equal(new[] { "SelectUser3", "SelectUser2" }, Tiles().Select(t => t.spriteName));
		Assert.Equal("3", UIToolkits.FindComponent<UILabel>(Tiles()[0].transform, "PetLevel").text);
		// Another user's card hides both chat and rename.
		Assert.False(Info.GetChildComponent<Transform>("ChatBtn").gameObject.activeSelf);
		Assert.False(Info.GetChildComponent<Transform>("EditNameBtn").gameObject.activeSelf);
		// Praising raises Alice's cloud Sentiment from 5 to 6, disables the button, and counts 1
		// in the local TotalSentiment.
		Tap("GoodJobBtn", 2f);
		Assert.False(Info.GetChildComponent<UIButton>("GoodJobBtn").isEnabled);
		Assert.Equal(6, Cloud("u200001").Sentiment);
		Assert.Equal(1, LocalUser.Current.GameStatistics.TotalSentiment);
	}

	/// <summary>
	/// There are three cases. An empty id with no local pets shows the unlock hint. Local pets
	/// "2,3" show a level 3 name. Alice's card shows her level 2 pet.
	/// </summary>
	[Theory]
	[InlineData("", "", "UnLockInfo", "通过第6关解锁店员")]
	[InlineData("2,3", "", "PetName", "Lv3  山羊店员")]
	[InlineData("", "u200001", "PetName", "Lv2  山羊店员")]
	public void PetTileShowsPet(string myPets, string userId, string label, string text) => Sandbox.Run(nameof(PetTileShowsPet_Body), myPets, userId, label, text);
	static void PetTileShowsPet_Body(string myPets, string userId, string label, string text)
	{
		DB.SetString("MyPets", myPets);
		ToMap("[" + Alice + "]");
		ShowUser(userId);
		Tap("Pet1Btn");
		Assert.Equal(text, ShownText(label));
		// UIPetList is expected exactly when the local pet string is non-empty, whichever card is
		// open.
		Assert.Equal(myPets != "", UIWindowManager.Singleton.IsVisible<UIPetList>());
		// On another user's card, the same tap also puts the challenge hint into UnLockInfo.
		if (userId != "")
			Assert.Equal("开启挑战模式，每天挑战2次", ShownText("UnLockInfo"));
	}

	[Fact] public void CloudDownRetriesLogin() => Sandbox.Run(nameof(CloudDownRetriesLogin_Body));
	static void CloudDownRetriesLogin_Body()
	{
		DB.SetString("TalvaTraId", "qq_player");
		// An unreachable network during ToMap leaves the login in LoginFailed.
		Application.internetReachability = NetworkReachability.NotReachable;
		ToMap();
		Assert.Equal(KiiLoginState.LoginFailed, CloudLoginManager.Instance.CurrLoginState);
		Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		// No engine time runs after UIHost.Click, so the retry is caught while still Logining,
		// with Loading shown.
		UIHost.Click("SocialBtn");
		Assert.Equal(KiiLoginState.Logining, CloudLoginManager.Instance.CurrLoginState);
		Assert.True(Info.GetChildComponent<Transform>("Loading").gameObject.activeSelf);
		// One second completes the retried login.
		EngineHost.Run(1f);
		Assert.Equal(KiiLoginState.LoginSuccess, CloudLoginManager.Instance.CurrLoginState);
		Tap("CancelBtn");
		Tap("SocialBtn");
		// Reopening after a successful login shows no loading and goes straight to the id.
		Assert.False(Info.GetChildComponent<Transform>("Loading").gameObject.activeSelf);
		Assert.Equal("ID:100001", ShownText("UserID"));
	}

	[Fact] public void HeadPictureLoads() => Sandbox.Run(nameof(HeadPictureLoads_Body));
	static void HeadPictureLoads_Body()
	{
		// Binding port 0 lets the OS pick a free port. The probe is stopped to release that port
		// for the HttpListener.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		string url = "http://localhost:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		HttpListener server = new HttpListener();
		server.Prefixes.Add(url);
		server.Start();
		// The background loop answers every request with the same four bytes until the listener
		// stops, blocking in GetContext between requests.
		Task.Run(() =>
		{
			while (server.IsListening)
			{
				HttpListenerContext c = server.GetContext();
				c.Response.OutputStream.Write(new byte[] { 137, 80, 78, 71 });
				c.Response.Close();
			}
		});
		try
		{
			Device.HeadUrl = url + "me.png";
			// Alice's head string "3" is replaced by an https address to alice.png on this
			// server's host and port.
			string alice = Alice.Replace("\"3\"", "\"" + url.Replace("http", "https") + "alice.png\"");
			// The second user copies Alice with id 200002 and bob.png.
			ToMap("[" + alice + "," + alice.Replace("200001", "200002").Replace("alice", "bob") + "]");
			Assert.Equal(url + "me.png", CloudLoginManager.Instance.CurrentUser.HeadUrl);
			Tap("SocialBtn");
			SocialHeadTexture head = Info.GetChildComponent<SocialHeadTexture>("SocialHead");
			Assert.True(head.Head.gameObject.activeSelf);
			Assert.NotNull(head.Head.mainTexture);
			// Once the picture loads, the texture is shown and the BeforeLoadingImg placeholder is
			// hidden.
			Assert.False(head.BeforeLoadingImg.gameObject.activeSelf);
			Tap("CancelBtn");
			ShowUser("u200001");
			Assert.True(head.Head.gameObject.activeSelf);
			Assert.False(head.LoadingImg.gameObject.activeSelf);
			// The server is stopped before Bob's card opens, so his picture cannot load and
			// BeforeLoadingImg is expected instead of Head.
			server.Stop();
			Tap("CancelBtn");
			ShowUser("u200002");
			Assert.False(head.Head.gameObject.activeSelf);
			Assert.True(head.BeforeLoadingImg.gameObject.activeSelf);
		}
		finally
		{
			// The finally block stops the listener even when an assertion throws first.
			server.Stop();
		}
	}

	[Fact] public void PetGridLeavesOutUnpairedAndUnstaged() => Sandbox.Run(nameof(PetGridLeavesOutUnpairedAndUnstaged_Body));
	static void PetGridLeavesOutUnpairedAndUnstaged_Body()
	{
		// "1,3,3" is expected to give Alice one tile, so the trailing 3 adds none.
		ToMap("[" + Alice.Replace("1,3,2,2", "1,3,3") + "]");
		ShowUser("");
		// The empty id shows two tiles, although PetManager holds three pets.
		Assert.Equal(2, Tiles().Length);
		Assert.Equal(3, PetManager.Singleton.PetsList.Count);
		Tap("CancelBtn");
		ShowUser("u200001");
		// Alice's card shows a single tile, with icon User1.
		Assert.Equal(new[] { "User1" }, Tiles().Select(t => UIToolkits.FindComponent<UISprite>(t.transform, "PetIcon").spriteName));
	}

	[Fact] public void PraiseOncePerUserADay() => Sandbox.Run(nameof(PraiseOncePerUserADay_Body));
	static void PraiseOncePerUserADay_Body()
	{
		// Two users are seeded so the praise state can be checked per id.
		ToMap("[" + Alice + "," + Alice.Replace("200001", "200002") + "]");
		ShowUser("u200001");
		Tap("GoodJobBtn", 2f);
		Tap("CancelBtn");
		ShowUser("u200001");
		// Reopening the same user on the same day keeps the button disabled, while the other user
		// stays praisable.
		Assert.False(Info.GetChildComponent<UIButton>("GoodJobBtn").isEnabled);
		Tap("CancelBtn");
		ShowUser("u200002");
		Assert.True(Info.GetChildComponent<UIButton>("GoodJobBtn").isEnabled);
		Tap("CancelBtn");
		// Moving the server day forward by one makes Alice praisable again.
		SetDay("2024-03-06");
		ShowUser("u200001");
		Assert.True(Info.GetChildComponent<UIButton>("GoodJobBtn").isEnabled);
	}

	/// <summary>
	/// A number selects that head sprite, "-2" gives Head1, and an empty string uses LocalHead 4.
	/// In every case the Head picture object stays hidden.
	/// </summary>
	[Theory]
	[InlineData("3", "Head3")]
	[InlineData("-2", "Head1")]
	[InlineData("", "Head4")]
	public void HeadStringMapsToSprite(string headUrl, string sprite) => Sandbox.Run(nameof(HeadStringMapsToSprite_Body), headUrl, sprite);
	static void HeadStringMapsToSprite_Body(string headUrl, string sprite)
	{
		DB.SetInt("LocalHead", 4);
		ToMap("[" + Alice.Replace("\"3\"", "\"" + headUrl + "\"") + "]");
		ShowUser("u200001");
		Assert.Equal(sprite, Head().spriteName);
		Assert.False(Info.GetChildComponent<SocialHeadTexture>("SocialHead").Head.gameObject.activeSelf);
	}
}
