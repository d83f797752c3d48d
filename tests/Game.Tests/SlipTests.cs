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
			Assert.True(g.Until(() => GameStart.gamestart));
			GameStart.lual.GetFunction("getMapGoal").Call(1);
			UserModel.money = 0;
			string sale = UserModel.firstSale;
			GameObject p = new GameObject("help");
			p.SetActive(false);
			HelpUsePanel h = p.AddComponent<HelpUsePanel>();
			System.Func<string, GameObject> child = n => { GameObject c = new GameObject(n); c.transform.parent = p.transform; return c; };
			h.itemContainer = p;
			child("tool").AddComponent<UISprite>();
			(h.num = child("num")).AddComponent<UILabel>();
			h.btn_next = child("next");
			(h.btn_start = child("start")).AddComponent<BoxCollider>();
			h.salePanel = child("sale");
			p.SetActive(true);
			g.Run(0.1f);
			g.Click("help/start");
			g.Run(0.1f);
			Assert.False(HelpUsePanel.isUseAddStep || StartBattleController.mSelectItem[2]);
			Assert.Equal(sale, UserModel.firstSale);
			Assert.NotNull(GameObject.Find("gui/tipsbig"));
		}
	}
}
