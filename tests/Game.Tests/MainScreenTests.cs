/*
 * Checks the level map for a returning player at level 3: nodes 1 to 20 exist with only the first
 * three shown, level 1 shows two stars, the head marker sits 50 above level 3's node, energy is
 * 30/30, and a guide hand appears on level 2.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MainScreenTests
{
	[Fact]
	public void ReturningPlayerSeesLevelMapOfCurrentWorld()
	{
		if (Isolated.Enter(this)) return;
		using (TestGame g = TestGame.OnMap(3))
		{
			Transform nodes = LogicController.instObj.nodeMap.transform;
			SelectMap[] map = nodes.GetComponentsInChildren<SelectMap>(true);
			Assert.Equal(Enumerable.Range(1, 20), map.Select(m => m.num));
			Assert.Equal(new[] { 1, 2, 3 }, map.Where(m => m.gameObject.activeSelf).Select(m => m.num));
			// Counts the active star objects beside level 1's node; OnMap saved that level with
			// two stars.
			Assert.Equal(2, map[0].transform.parent.Cast<Transform>().Count(t => t.name.StartsWith("star") && t.gameObject.activeSelf));
			Vector3 head = TestGame.Find("gui/MyHead").transform.localPosition, third = map[2].transform.parent.localPosition;
			Assert.Equal(new Vector3(third.x, third.y + 50, third.z), head);
			Assert.Equal("30/30", TestGame.Find("gui/main_buttom/energy/value").GetComponent<UILabel>().text);
			// A guide step's hand on level 2's node.
			LogicController.instObj.ShowHand(2);
			// The arrow must be active among the children next to level 2's node.
			Assert.Contains(map[1].transform.parent.Cast<Transform>(), t => t.name == "gui/arrow" && t.gameObject.activeSelf);
		}
	}
}
