using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	// The cell's colour bit, 0 when it cannot take part in a line.
	static int Colour(int x, int y)
	{
		Element e = GameController.instObj.GetElement(x, y);
		return e != null && e.canTriplet && e.canswap ? e.cascadeType : 0;
	}

	static bool Line(int[,] c, int x, int y)
	{
		int h = 1, v = 1;
		for (int i = x - 1; i >= 0 && c[i, y] != 0 && c[i, y] == c[x, y]; i--) h++;
		for (int i = x + 1; i < 9 && c[i, y] != 0 && c[i, y] == c[x, y]; i++) h++;
		for (int i = y - 1; i >= 0 && c[x, i] != 0 && c[x, i] == c[x, y]; i--) v++;
		for (int i = y + 1; i < 9 && c[x, i] != 0 && c[x, i] == c[x, y]; i++) v++;
		return h >= 3 || v >= 3;
	}

	// A swap of neighbours that lines up three, as {ax, ay, bx, by}.
	static int[] FindSwap()
	{
		int[,] c = new int[9, 9];
		for (int x = 0; x < 9; x++) for (int y = 0; y < 9; y++) c[x, y] = Colour(x, y);
		for (int x = 0; x < 9; x++)
			for (int y = 0; y < 9; y++)
				for (int d = 0; d < 2; d++)
				{
					int bx = x + 1 - d, by = y + d;
					if (bx > 8 || by > 8 || c[x, y] == 0 || c[bx, by] == 0) continue;
					int t = c[x, y]; c[x, y] = c[bx, by]; c[bx, by] = t;
					bool line = Line(c, x, y) || Line(c, bx, by);
					c[bx, by] = c[x, y]; c[x, y] = t;
					if (line) return new[] { x, y, bx, by };
				}
		return null;
	}

	// Drags a piece onto its neighbour with the pointer; cell (col, row) is at screen (576 - 64 col, 708 - 64 row).
	static void Swap(TestGame g, int[] s)
	{
		Input.Press(576 - 64 * s[0], 708 - 64 * s[1]);
		g.Run(0.1f);
		Input.Move(576 - 64 * s[2], 708 - 64 * s[3]);
		g.Run(0.1f);
		Input.Release();
		g.Run(0.1f);
	}

	// The first level, started by a new player with the given moves and gold.
	static UILabel StartLevel(TestGame g, int steps, int money = 0)
	{
		Assert.True(g.Until(() => GameStart.gamestart && TestGame.Find("login(Clone)/start") != null));
		GameStart.lual.DoString("LEVELS[1].steps = " + steps);
		SqliteManager.Instance.UpdateUserMoney(money, 1);
		Assert.Equal("", GameHost.Click("login(Clone)/start") ?? "");
		Assert.True(g.Until(() => GameController.instObj != null && GameController.instObj.isActive && GameController.instObj.idle));
		return TestGame.Find("gui/battle/ui/counter").GetComponent<UILabel>();
	}

	[Fact] public void SwapRemovesLineAndFreeSwapOnLastMoveEndsLevelSaved()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			UILabel counter = StartLevel(g, 2);
			Assert.Equal("2", counter.text);

			int[] s = FindSwap();
			Swap(g, s);
			g.Run(3);
			int removed = 0;
			for (int r = 0; r < 6; r++) removed += GameController.GetCascadeCount(1, r);
			Assert.True(removed >= 3);
			Assert.Equal("1", counter.text);
			Assert.True(GameController.instObj.idle);
			for (int x = 0; x < 9; x++) for (int y = 0; y < 9; y++) Assert.NotNull(GameController.instObj.GetElement(x, y));

			// The last move is a free swap: the moves are offered; giving up loses the level.
			ItemManager.addItem(43, 1, (int)ItemDefine.ItemSource.BUY_SYSTEM);
			g.Click("gui/item43");
			Swap(g, new[] { 4, 4, 4, 5 });
			Assert.True(g.Until(() => TestGame.Find("gui/buystep/giveup") != null));
			Assert.Equal("0", counter.text);
			g.Click("gui/buystep/giveup");
			Assert.True(g.Until(() => TestGame.Find("gui/battle_lose/next") != null));
			Battle battle = BattleManager.GetBattleByLevel(1);
			Assert.NotNull(battle);
			Assert.Equal(1, (int)UserModel.level);
			Assert.Equal(0, (int)battle.star);
			Assert.Equal(2, GameController.BattleStep);
			g.Click("gui/battle_lose/next");
			Assert.True(g.Until(() => Application.loadedLevelName == "main"));
		}
	}

	[Fact] public void DropRatesFollowTheirColumnAndAStoppedEffectFreesTheBoard()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			StartLevel(g, 20);
			GameController gc = GameController.instObj;
			// Ladybugs drop in column 0 only; column 8 was set last.
			GameController.SetTypeRate(52, 0, 0.5f);
			GameController.SetTypeRate(1, 8, 1);
			Assert.Contains(52, Enumerable.Range(0, 200).Select(n => gc.RandTripletType(0)));
			// A board-freezing effect stopped while it plays lets go of the board, and plays again on a live object.
			GameController.EffectPreload(99, "effect/line", true);
			gc.EffectStop(gc.EffectAnimation(0, 0, 99, 0, null));
			Assert.False(gc.freezed);
			int id = gc.EffectAnimation(0, 0, 99, 0, null);
			gc.EffectHold(id, 5);
			g.Run(0.1f);
			Assert.True(gc.GetEffect(id).obj != null);
		}
	}

	[Fact] public void OutOfMovesBuysFiveMoreAndPlayGoesOn()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			UILabel counter = StartLevel(g, 1, 1000);
			Swap(g, FindSwap());
			Assert.True(g.Until(() => TestGame.Find("gui/buystep/buy") != null));
			Assert.False(GameController.instObj.isActive);
			int price = ItemDataManager.getData(MainController.mUsedItem[2]).price / 2;
			Assert.Equal("" + price, TestGame.Find("gui/buystep/price/num").GetComponent<UILabel>().text);
			g.Click("gui/buystep/buy");
			Assert.Equal(1000 - price, (int)UserModel.money);
			Assert.Equal("5", counter.text);
			Assert.True(g.Until(() => GameController.instObj.isActive && GameController.instObj.idle));
			Swap(g, FindSwap());
			g.Run(3);
			Assert.Equal("4", counter.text);
			Assert.True(GameController.instObj.isActive);
		}
	}
}
