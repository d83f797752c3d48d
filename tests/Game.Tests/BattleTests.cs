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

	[Fact] public void SwapRemovesLineAndLevelEndsSaved()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => GameStart.gamestart && TestGame.Find("login(Clone)/start") != null));
			Assert.Equal("", GameHost.Click("login(Clone)/start") ?? "");
			Assert.True(g.Until(() => GameController.instObj != null && GameController.instObj.isActive && GameController.instObj.idle));
			UILabel counter = TestGame.Find("gui/battle/ui/counter").GetComponent<UILabel>();
			Assert.Equal("20", counter.text);

			int[] s = FindSwap();
			Swap(g, s);
			g.Run(3);
			int removed = 0;
			for (int r = 0; r < 6; r++) removed += GameController.GetCascadeCount(1, r);
			Assert.True(removed >= 3);
			Assert.Equal("19", counter.text);
			Assert.True(GameController.instObj.idle);
			for (int x = 0; x < 9; x++) for (int y = 0; y < 9; y++) Assert.NotNull(GameController.instObj.GetElement(x, y));

			for (int n = 0; n < 40 && GameController.instObj.isActive; n++)
			{
				g.Run(1);
				if (GameController.instObj.idle && (s = FindSwap()) != null) Swap(g, s);
			}
			g.Run(2);
			Battle battle = BattleManager.GetBattleByLevel(1);
			Assert.NotNull(battle);
			string panel = GameController.BattleResult ? "gui/battle_win" : "gui/battle_lose";
			Assert.NotNull(TestGame.Find(panel));
			Assert.Equal(GameController.BattleResult ? 2 : 1, (int)UserModel.level);
			Assert.Equal(GameController.BattleResult ? GameController.BattleStar : 0, (int)battle.star);
			Assert.True(g.Until(() => TestGame.Find(panel + "/next") != null));
			g.Click(panel + "/next");
			Assert.True(g.Until(() => Application.loadedLevelName == "main"));
		}
	}
}
