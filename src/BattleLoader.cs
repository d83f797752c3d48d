using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the battle view beside this object; play starts once the board and the HUD have started.
/// </summary>
public class BattleLoader : MonoBehaviour
{
	public static BattleLoader instObj;

	void Awake()
	{
		instObj = this;
	}

	IEnumerator Start()
	{
		ResourceManager.inst.InstantiatePrefab("gui/battle", transform.parent, null);
		while (GameController.instObj == null || BattleUI.instObj == null)
			yield return null;
		startBegin();
	}

	/// <summary>
	/// Opens the board to input and lets Lua start the round.
	/// </summary>
	public void startBegin()
	{
		GameController.instObj.isActive = true;
		GameController.onGameReady.Call();
	}
}
