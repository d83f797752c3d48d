/*
 * Starts level 10 with item 44 picked before the battle and checks that gold drops by the item's
 * price, energy drops by five and exactly one board piece has effect 1.
 */
using UnityEngine;
using Xunit;

public class PreBattleTests
{
	[Fact] public void PickedBoosterChargedAtStartAndOnBoard()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = TestGame.OnMap(10, money: 3000))
		{
			g.Click("gui/main_mapnode/btn_start#10");
			g.Run(0.5f);
			g.Click("gui/item44");
			int energy = UserModel.energy;
			g.Click("gui/main_begin/start");
			Assert.True(g.Until(() => GameController.instObj != null && GameController.instObj.isActive));
			Assert.Equal(3000 - ItemDataManager.getData(44).price, (int)UserModel.money);
			Assert.Equal(energy - 5, (int)UserModel.energy);
			int lines = 0;
			for (int x = 0; x < 9; x++)
				for (int y = 0; y < 9; y++)
					if (GameController.instObj.GetElement(x, y) != null && GameController.instObj.GetElement(x, y).effect == 1) lines++;
			// Exactly one piece with effect 1 must be on the 9 by 9 board.
			Assert.Equal(1, lines);
		}
	}
}
