using System.Collections;
using UnityEngine;

/// <summary>
/// Loads the battle view beside this object; play starts once the board and the HUD have started, after the boss
/// talk on a boss level or the extra-moves offer after repeated losses.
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
		if (BossTalkController.scenes[(int)UserModel.currentWorldMap - 1].Contains(MainController.SceneID))
			ResourceManager.inst.InstantiatePrefab("gui/bosstalk", transform.parent, null);
		else if (GameController.loseCnt > 4 && !StartBattleController.mSelectItem[2]) // a lost try counts twice: start and loss
			ResourceManager.inst.InstantiatePrefab("gui/helpuse", transform.parent, null);
		else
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
