/*
 * Tests unlocking world 2 from the map once world 1 is won. LogIn saves all twenty levels and
 * moves the player to level 21. OpenUnlock then waits for the server's reply naming the helpers.
 * The cases are enough stars, too few stars with one helper and an unpaid payment, three helpers
 * from extra seed lines, and a star award claimed only once.
 */
extern alias ServerAsm;
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>Logs in a player who has won levels 1..20 (world 1) with the given stars each.</summary>
	static void LogIn(TestGame g, int stars)
	{
		Assert.True(g.Until(() => GameStart.gamestart && TestGame.Find("login(Clone)/start") != null));
		// Every level gets the same star count, so two stars each give the 40 of 40 shown later.
		for (int lv = 1; lv <= 20; lv++) BattleManager.Init(new Battle { gameID = lv, star = stars });
		SqliteManager.Instance.UpdateLevel(21);
		g.Click("login(Clone)/start");
		Assert.True(g.Until(() => TestGame.Find("gui/main_logic/unlock") != null));
	}

	/// <summary>Logs in and opens the unlock dialog from the map's unlock button, until the server has named the helpers.</summary>
	static void OpenUnlock(TestGame g, int stars)
	{
		LogIn(g, stars);
		int replies = 0;
		// Counts the server's helper-friend replies, so the dialog is checked only after the
		// helpers are known.
		EventDispatcher.Instance().addEventListener(ModuleEvent.GET_HELP_FRIENDS, e => replies++);
		g.Click("gui/main_logic/unlock");
		Assert.True(g.Until(() => replies > 0 && TestGame.Find("gui/mapunlock") != null));
	}

	[Fact]
	public void EnoughStarsUnlockWorldTwoAndThePlayerEntersIt()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame(server: true))
		{
			OpenUnlock(g, 2);
			Assert.Equal("40/40", TestGame.Find("gui/mapunlock/txt_star").GetComponent<UILabel>().text);
			g.Click("gui/mapunlock/btn_unlock");
			Assert.Equal(2, (int)UserModel.OpenWorldID);
			Transform world2 = TestGame.Find("gui/mainmap/pages/grid").transform.GetChild(1);
			// Unlocking hides the world's mask and puts its lock animation into the maplock2
			// state.
			Assert.False(world2.Find("caimask").gameObject.activeSelf);
			Assert.True(world2.Find("panel/unlockmap").GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("maplock2"));
			g.Run(0.1f);
			g.Click("gui/mainmap/tap");
			Assert.True(g.Until(() => LogicController.instObj.isActiveAndEnabled));
			// Only active nodes are returned, and world 2 shows just level 21.
			Assert.Equal(new[] { 21 }, LogicController.instObj.nodeMap.GetComponentsInChildren<SelectMap>().Select(m => m.num));
		}
	}

	[Fact]
	public void TooFewStarsAndOneHelperKeepWorldTwoLockedAndUnpaidPaymentChangesNothing()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame(server: true))
		{
			OpenUnlock(g, 1);
			Assert.Equal("Lily", TestGame.Find("gui/mapunlock/heads/head0/txt_name").GetComponent<UILabel>().text);
			// With too few stars the unlock button has no collider, so Click returns this message.
			Assert.Equal("no collider on gui/mapunlock/btn_unlock", GameHost.Click("gui/mapunlock/btn_unlock"));
			g.Click("gui/mapunlock/btn_moneyUnlock");
			g.Click("gui/massagebuyitem/ok");
			// The unpaid payment must finish and leave the open world at 1.
			Assert.True(g.Until(() => !PayAlert.paying));
			Assert.Equal(1, (int)UserModel.OpenWorldID);
			// "Get more stars" opens the level with the fewest stars.
			BattleManager.Init(new Battle { gameID = 7, star = 0 });
			// Level 7, now at zero stars, is the level with the fewest stars.
			g.Click("gui/mapunlock/btn_getMoreStar");
			Assert.True(g.Until(() => MainController.SceneID == 7));
		}
	}

	[Fact]
	public void ThreeHelpingFriendsUnlockWorldTwoWithoutTheStars()
	{
		if (Isolated.Enter(this)) return;
		string seed = Path.GetTempFileName();
		// Two help lines are appended to a copy of the base seed, which with the one helper
		// already seeded gives three.
		File.WriteAllLines(seed, File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "seed.txt")).Concat(new[] { "help 2 2", "help 3 2" }));
		using (TestGame g = new TestGame())
		{
			// Replaces the port set in the constructor, so the login that follows reaches this
			// server.
			g.Server = new ServerAsm::Server.GameServer(seed);
			Environment.SetEnvironmentVariable("GAME_SERVER_PORT", g.Server.Start(0).ToString());
			OpenUnlock(g, 1);
			g.Click("gui/mapunlock/btn_unlock");
			Assert.Equal(2, (int)UserModel.OpenWorldID);
			// The newest unlock log must have type 1.
			Assert.Equal(1, UnlockLogManager.GetUnlockLogs().Last().type);
		}
		// The seed copy is deleted only after the game is disposed.
		File.Delete(seed);
	}

	[Fact]
	public void StarAwardIsClaimedOnceAndTheHintStops()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			LogIn(g, 2);
			g.Click("gui/main_logic/stars/award");
			g.Run(0.1f);
			int gold = UserModel.money;
			g.Click("gui/Award/b2#1");
			g.Click("gui/Award/b2#2");
			// Claiming the two awards adds 500 gold in all.
			Assert.Equal(gold + 500, (int)UserModel.money);
			Assert.False(LogicController.instObj.starNum.GetComponent<Animator>().enabled);
			g.Click("gui/starsaward/btn_close");
			g.Run(0.1f);
			g.Click("gui/main_logic/stars/award");
			g.Run(0.1f);
			// Once claimed, the award button has no collider, and gold stays the same.
			Assert.Equal("no collider on gui/Award/b2#1", GameHost.Click("gui/Award/b2#1"));
			Assert.Equal(gold + 500, (int)UserModel.money);
		}
	}
}
