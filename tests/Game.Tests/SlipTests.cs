/*
 * Two edge cases. A weighted role pick must still be able to reach the last role when its drop
 * rate is tiny. At the help-use panel, extra moves are refused without money, the first-sale offer
 * stays as it was and a tip appears.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SlipTests
{
	[Fact] public void DropPickReachesLastRole()
	{
		if (Isolated.Enter(this)) return;
		TripletType t = new TripletType();
		t.roles.Add(new TripletRole());
		t.roles.Add(new TripletRole());
		t.roles[1].droprate[0] = 0.001f;
		// A fixed seed makes the 20000 draws repeatable; at a rate of 0.001 a reachable last role
		// should show up among them.
		Random.InitState(1);
		List<int> picks = new List<int>();
		for (int n = 0; n < 20000; n++) picks.Add(t.RandRole(0));
		Assert.Contains(1, picks);
	}

	[Fact] public void ExtraMovesRefusedWithoutMoney()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => GameStart.gamestart && TestGame.Find("login(Clone)/start") != null));
			// Four losses with 1 as the last scene make the start lead to the help-use panel.
			GameController.loseCnt = 4;
			GameController.lastSceneid = 1;
			UserModel.money = 0;
			string sale = UserModel.firstSale;
			g.Click("login(Clone)/start");
			Assert.True(g.Until(() => TestGame.Find("gui/helpuse/start") != null));
			g.Click("gui/helpuse/start");
			g.Run(0.1f);
			// Neither the add-step flag nor item slot 2 may be set after the refusal.
			Assert.False(HelpUsePanel.isUseAddStep || StartBattleController.mSelectItem[2]);
			Assert.Equal(sale, UserModel.firstSale);
			Assert.NotNull(GameObject.Find("gui/tipsbig"));
		}
	}
}
