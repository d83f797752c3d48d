/*
 * Tests the mail panel against the server and its seeded data. The player starts with four mails
 * and three friends. The tests agree to a friend request and an energy gift, redraw the tabs when
 * a new mail list comes in, and ask a friend for energy.
 */
using Xunit;

public class MailTests
{
	/// <summary>A returning player (level 9, level 1 won) logged in to the map with the server stand-in and its seed.</summary>
	internal static TestGame OnMap()
	{
		// The wait covers the seeded state: exactly four mails and three friends.
		TestGame g = TestGame.OnMap(9, server: true);
		Assert.True(g.Until(() => MailModel.list != null && MailModel.list.Count == 4 && FriendManager.GetFriends().Count == 3));
		return g;
	}

	[Fact]
	public void AgreedFriendRequestMakesAFriendAndAcceptedEnergyGiftABottle()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = OnMap())
		{
			g.Click("gui/main_logic/mail");
			g.Run(0.1f);
			g.Click("gui/Mail/content/tab_friend");
			g.Click("gui/FriendRequestItem/btn_agree");
			// Agreeing raises the friend count from three to four.
			Assert.True(g.Until(() => FriendManager.GetFriends().Count == 4));
			g.Click("gui/Mail/content/tab_gift");
			g.Click("gui/GiftItemRecieve/btn_agree");
			// Accepting the gift gives one of item 31 and counts one energy received; a rebate
			// button appears, and the list drops from four mails to two.
			Assert.True(g.Until(() => ItemManager.GetCountByItemID(31) == 1));
			Assert.Equal(1, FriendManager.GetFriendGetEnergyCount());
			Assert.NotNull(TestGame.Find("gui/GiftItemRecieve/btn_rebate"));
			Assert.Equal(2, MailModel.list.Count);
		}
	}

	[Fact]
	public void ANewMailListRedrawsTheOpenTab()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = OnMap())
		{
			g.Click("gui/main_logic/mail");
			g.Run(0.1f);
			Assert.True(TestGame.Find("gui/Mail/content/tab_friend/num").activeSelf);
			// The friend request is gone from the new list; its last mail keeps the help tab.
			MailModel.list.RemoveAll(m => m.type / 10 == 1);
			// Mail types whose tens digit is 1 are removed; dispatching the shortened list must
			// remove the friend tab's number badge.
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.MAIL_LIST, MailModel.list);
			Assert.Null(TestGame.Find("gui/Mail/content/tab_friend/num"));
		}
	}

	[Fact]
	public void AskingAFriendForEnergyReachesTheServer()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = OnMap())
		{
			g.Click("gui/main_logic/mail");
			g.Run(0.1f);
			g.Click("gui/Mail/content/btn_getEnergy");
			g.Run(0.1f);
			g.Click("gui/friendHead");
			g.Click("gui/requestEnergy/haveRequest/btn_send");
			// Exactly one friend must be marked as asked for energy after the send.
			Assert.True(g.Until(() => FriendManager.GetFriends().FindAll(f => f.requestGift == 1).Count == 1));
		}
	}
}
