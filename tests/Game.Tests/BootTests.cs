/*
 * Boots the game offline and checks that the Lua start-up filled the map ID list with forty
 * entries, and that calling Lua's getMapGoal for level 1 fills the goal list.
 */
using Xunit;

public class BootTests
{
	[Fact]
	public void BootRunsMainLuaAndFeedsLevelGoals()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = new TestGame())
		{
			Assert.True(g.Until(() => GameStart.gamestart));
			Assert.Equal(40, MainController.mapIDs.Count);
			GameStart.lual.GetFunction("getMapGoal").Call(1);
			Assert.NotEmpty(MainController.goalList);
			Assert.True(MainController.goalTypeCount > 0);
		}
	}
}
