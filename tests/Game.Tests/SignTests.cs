/*
 * With the server, the daily sign panel opens by itself. Signing grants day 1's reward once, a
 * second sign request comes back with operate 0 and no gold, and a make-up reply stamps day 2's
 * card.
 */
using System.Collections.Generic;
using Xunit;

public class SignTests
{
	[Fact]
	public void SigningTodayGrantsTheDaysRewardOnce()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = MailTests.OnMap())
		{
			// Not yet signed today: the panel opens by itself on today's card.
			Assert.True(g.Until(() => TestGame.Find("gui/Sign/btn_sign") != null));
			Assert.NotNull(TestGame.Find("gui/Sign/signitem_0/btn_nosign"));
			List<RewardData> reward = SignConfig.getData(1);
			// Day 1's first reward must be type 21, whose num the test then expects added to gold.
			Assert.Equal(21, reward[0].type);
			int gold = UserModel.money;
			List<CMD_RES_103.CMD_RES_103> replies = new List<CMD_RES_103.CMD_RES_103>();
			EventDispatcher.Instance().addEventListener(ModuleEvent.SING_INFO_BACK, e => replies.Add((CMD_RES_103.CMD_RES_103)e.eventValue));
			g.Click("gui/Sign/btn_sign");
			// A reply with operate 1 marks the successful sign.
			Assert.True(g.Until(() => replies.Exists(r => r.operate == 1)));
			Assert.Equal(gold + reward[0].num, (int)UserModel.money);
			Assert.Equal((gold + reward[0].num).ToString(), TestGame.Find("gui/main_buttom/money/value").GetComponent<UILabel>().text);
			Assert.NotNull(TestGame.Find("gui/Sign/signitem_0/btn_signed"));
			int n = replies.Count;
			// Signing again must bring a new reply with operate 0 and leave gold unchanged.
			SignModel.Operate(1);
			Assert.True(g.Until(() => replies.Count > n));
			Assert.Equal(0, replies[n].operate);
			Assert.Equal(gold + reward[0].num, (int)UserModel.money);

			// A make-up reply for the next day stamps that day's card, the one claimed.
			EventDispatcher.Instance().DispatchEvent(ModuleEvent.SING_INFO_BACK, new CMD_RES_103.CMD_RES_103 { operate = 2, status = 2, index = 2, makeupCount = 1 });
			// The stamp animation depends on how many rewards day 2 has: sign1 for exactly one,
			// sign3 otherwise.
			string stamp = SignConfig.getData(2).Count == 1 ? "sign1" : "sign3";
			Assert.True(TestGame.Find("gui/Sign/signitem_1").GetComponent<UnityEngine.Animator>().GetCurrentAnimatorStateInfo(0).IsName(stamp));
		}
	}
}
