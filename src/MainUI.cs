/*
 * Sets up the daily sign button on the main screen. The button is shown from level 8 up; at
 * exactly level 8, after a first win and with the socket connected, a guide step points at it and
 * is wired to open the sign panel.
 */
using UnityEngine;

public class MainUI : MonoBehaviour
{
	public static MainUI instObj;

	public GameObject btn_sign;

	private void Start()
	{
		UIEventListener.Get(btn_sign).onClick = new UIEventListener.VoidDelegate(OnDaySignClick);
        if ((int)UserModel.level == 8 && GameController.isFirstWin && ClientSocket.inst.Connected)
		{
			Assets.Scripts.com.tortaren.app.guide.GuideController.ShowOtherGuideStep(8, 1, btn_sign.transform.localPosition, 120, 120);
			// The step instance is named by its path; it is missing when scene 8 was skipped.
			GameObject guideStep = GameObject.Find("gui/guide/stage8-1");
			if (guideStep != null)
				UIEventListener.Get(guideStep).onClick = new UIEventListener.VoidDelegate(OnDaySign);
		}
        if ((int)UserModel.level < 8)
		{
			btn_sign.SetActive(false);
		}
		else
		{
			btn_sign.SetActive(true);
		}
		// initButtonPositon runs only after btn_sign's visibility is settled, and only when a
		// LogicController instance exists.
		if (LogicController.instObj != null)
		{
			LogicController.instObj.initButtonPositon();
		}
	}

	private void Update()
	{
	}

	public void OnDaySignClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		// The Sign panel is created only if no instance is present, so repeated taps add nothing.
		if (!ResourceManager.inst.IsInstantiate("gui/Sign"))
		{
			ResourceManager.inst.InstantiatePrefab("gui/Sign", transform.parent, null);
		}
	}

	public void OnDaySign(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		if (!ResourceManager.inst.IsInstantiate("gui/Sign"))
		{
			ResourceManager.inst.InstantiatePrefab("gui/Sign", transform.parent, null);
		}
	}
}
