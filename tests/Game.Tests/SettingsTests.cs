/*
 * Renames the player in the settings panel. An accepted name is saved and the edit mask closes. A
 * name holding a listed word shows notice 18, keeps the earlier name and leaves the mask open.
 */
using Xunit;

public class SettingsTests
{
	[Fact]
	public void NicknameIsSavedWhenCleanAndRefusedWhenItHoldsAListedWord()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = TestGame.OnMap(2))
		{
			g.Click("gui/main_logic/set");
			g.Run(0.1f);
			g.Click("gui/main_set/name");
			TestGame.Find("gui/main_set/name").GetComponent<UIInput>().value = "Kitty";
			// Clicking the mask is what commits the typed name.
			g.Click("gui/main_set/nameMask");
			Assert.Equal("Kitty", UserModel.nickName);
			Assert.Null(TestGame.Find("gui/main_set/nameMask"));

			g.Click("gui/main_set/name");
			TestGame.Find("gui/main_set/name").GetComponent<UIInput>().value = "shitcat";
			g.Click("gui/main_set/nameMask");
			g.Run(0.1f);
			Assert.Equal(StringTable.inst.lookup(18), TestGame.Find("gui/PopNotice/tips 1/Sprite/txt").GetComponent<UILabel>().text);
			Assert.Equal("Kitty", UserModel.nickName);
			Assert.NotNull(TestGame.Find("gui/main_set/nameMask"));
		}
	}
}
