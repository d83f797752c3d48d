/*
 * Opens the shop from a bottom-bar button with 2000 gold. Tools are bought with gold up to a daily
 * limit, and a diamond pack is granted only when the Android pay call reports it paid.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class ShopTests
{
	// A returning player on the main screen with gold and the shop opened from the bottom bar.
	static TestGame AtShop(string bar)
	{
		TestGame g = TestGame.OnMap(2, money: 2000);
		g.Click("gui/main_buttom/" + bar + "/add");
		g.Run(0.5f);
		return g;
	}

	static string Text(string path) { return TestGame.Find(path).GetComponent<UILabel>().text; }

	[Fact]
	public void GoldBuysToolWithinItsDailyLimit()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = AtShop("money"))
		{
			g.Click("gui/Shop/tab1");
			g.Run(0.5f);
			for (int i = 0; i < 3; i++)
			{
				g.Click("gui/ShopProp/item0");
				// The limit label reads 2, 1, then 0 left; the later checks show that only two
				// purchases went through, spending 1600 gold for ten of item 41 and a log count of
				// 2.
				Assert.Equal("限购 " + (2 - i) + "个", Text("gui/Shop/buy/limit"));
				g.Click("gui/Shop/buy/ok");
			}
			Assert.Equal(400, (int)UserModel.money);
			Assert.Equal(10, ItemManager.GetCountByItemID(41));
			Assert.Equal(2, ShopLogManager.GetShopLogByID(207).count);
		}
	}

	[Fact]
	public void OnlyPaidPaymentGrantsPayTableDiamondsOnce()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = AtShop("rmb"))
		{
			foreach (bool paid in new[] { false, true })
			{
				// Sets whether the next pay call reports a paid result.
				AndroidJavaObject.answerNextPayPaid = paid;
				g.Click("gui/ShopRmb/gameobject/buy");
				g.Run(0.2f);
				g.Click("gui/massagebuyitem/ok");
				g.Run(1);
				// An unpaid pass leaves diamonds at 0; a paid one grants the pay table's count for
				// the first-purchase entry and marks that entry as bought for good.
				Assert.Equal(paid ? PayTable.inst.lookupCount(PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST)) : 0, (int)UserModel.rmb);
				Assert.Equal(paid, UserModel.isForeverRmbPay(PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST)));
			}
			// The pay call runs once for each pass, two in all.
			Assert.Equal(2, AndroidJavaObject.Calls.Count(c => c.Contains(".Pay(")));
		}
	}
}
