/*
 * Checks the local save data of a player. A new player's gold survives closing and reopening the
 * database, and with the server connected the queued user logs are cleared after login. A purchase
 * with no gold and no diamonds is refused, a worse battle log does not replace a better one, and
 * the daily count of energy taken from friends resets after a day.
 */
using System;
using Xunit;

public class DataTests
{
	/// <summary>
	/// Returns a running offline game once boot has loaded a player whose level is above zero; the
	/// caller owns and disposes it.
	/// </summary>
	static TestGame Started()
	{
		TestGame g = new TestGame();
		Assert.True(g.Until(() => GameStart.gamestart && UserModel.level > 0));
		return g;
	}

	[Fact]
	public void NewPlayerIsSavedReadBackAndItsLogsUploaded()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame(server: true))
		{
			Assert.True(g.Until(() => GameStart.gamestart && UserModel.level > 0));
			Assert.Equal(1, (int)UserModel.level);
			SqliteManager.Instance.UpdateUserMoney(777, 1);
			Assert.NotEmpty(UserInfoLogManager.GetUserInfoLogs());
			// Only the in-memory value is cleared, so 777 can come back only from the database row
			// written above.
			UserModel.money = 0;
			// Closing, reopening and querying the database reloads the user row into UserModel.
			SqliteManager.Instance.OnClose();
			SqliteManager.Instance.OpenDB();
			SqliteManager.Instance.QueryData();
			Assert.Equal(777, (int)UserModel.money);
			Assert.True(g.Until(() => ClientSocket.inst.Connected && TestGame.Find("login(Clone)/start") != null));
			g.Click("login(Clone)/start");
			// The log list emptying after login shows the logs left the client once the server
			// took them.
			Assert.True(g.Until(() => UserInfoLogManager.GetUserInfoLogs().Count == 0));
		}
	}

	[Fact]
	public void ItemBoughtWithTooLittleMoneyIsRefused()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = Started())
		{
			ShopItemData row = null;
			// The last matching row wins: a paid shop entry for an item above 30, with each type's
			// rows read at index t - 1.
			foreach (int t in ShopItemDataManager.GetTypes())
				foreach (ShopItemData d in ShopItemDataManager.GetData(t - 1))
					if (d.payment != 0 && d.itemID > 30) row = d;
			// Gold and diamonds are both zero, so neither currency can pay and the assertion below
			// expects their sum to stay 0.
			SqliteManager.Instance.UpdateUserMoney(0, 1);
			SqliteManager.Instance.UpdateUserRmb(0, 1, "");
			ItemManager.BuyItem(g.Host.BootObject.transform, row.id, 1);
			Assert.Equal(0, ItemManager.GetCountByItemID(row.itemID));
			Assert.Equal(0, (int)UserModel.money + (int)UserModel.rmb);
		}
	}

	[Fact]
	public void BetterBattleResultReplacesWorseOne()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = Started())
		{
			// The three-star, 900-point result is saved first and the one-star, 100-point result
			// second, so the check shows that the later, worse result does not overwrite.
			foreach (int[] r in new[] { new[] { 3, 900 }, new[] { 1, 100 } })
			{
				BattleLog log = new BattleLog { gameID = 1, createTime = 1 };
				log.id = SqliteManager.Instance.InsertBattleLogData(log);
				log.star = r[0]; log.score = r[1]; log.result = 1;
				SqliteManager.Instance.UpdateBattleLogData(log);
			}
			Assert.Equal(3, (int)BattleManager.GetBattleByLevel(1).star);
			Assert.Equal(900, (int)BattleManager.GetBattleByLevel(1).score);
		}
	}

	[Fact]
	public void FriendsDailyEnergyCounterResetsOnANewDay()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = Started())
		{
			SqliteManager.Instance.UpdateFriendData(new Friend { roleID = 7, roleName = "x", getGift = 3 });
			// The last clear time is set one day back; the following minute of game time lets the
			// game notice the new day.
			SqliteManager.Instance.UpdateUserLastClearTime(Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now.AddDays(-1))));
			g.Run(61);
			Assert.Equal(0, FriendManager.GetFriendGetEnergyCount());
		}
	}
}
