/*
 * Shows a grid of medal items with a tooltip. Start hides the tip, wires the close button and a
 * click on the panel to fade the tip out, and requests the medal list. The first MEDAL_LIST event
 * removes its own listener and gives each item its level and click handler. Clicking an item fills
 * in a tip beside it and fades it in, or fades it out if it is already fully shown. Update keeps
 * every woodwens texture as wide as the background.
 */
using UnityEngine;

public class Medal : MonoBehaviour
{
    public GameObject btn_close;
    public GameObject[] items;
    public GameObject tip;
    public GameObject tipsArrow;
    public GameObject bg_tips;
    public GameObject txt_name;
    public GameObject txt_level;
    public GameObject txt_des;
    public GameObject levelProgress;
    public GameObject background;
    public GameObject[] woodwens;

    void Start()
    {
        tip.GetComponent<UIPanel>().alpha = 0;
        UIEventListener.Get(btn_close).onClick = onCloseClick;
        UIEventListener.Get(gameObject).onClick = OnPanelClick;
        EventDispatcher.Instance().addEventListener(ModuleEvent.MEDAL_LIST, new EventDispatcher.EventCallback(OnMedalListReciever));
        MedalModel.getMedalList();
    }

    void OnPanelClick(GameObject button)
    {
        TweenAlpha.Begin(tip, 0.3f, 0);
    }

    void OnMedalListReciever(EventBase e)
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.MEDAL_LIST, new EventDispatcher.EventCallback(OnMedalListReciever));
        for (int i = 0; i < items.Length; i++)
        {
            MedalItem m = items[i].GetComponent<MedalItem>();
            // items[i] gets the level of medal i + 1, so items[0] maps to medal 1.
            m.currentLevel = MedalModel.getMedalLevel(i + 1);
            UIEventListener.Get(items[i]).onClick = onItemClick;
        }
    }

    void onItemClick(GameObject item)
    {
        // Alpha is exactly 1 only after a fade-in has finished, so a click then hides the tip. A
        // click during a fade shows the tip again for the new item.
        if (tip.GetComponent<UIPanel>().alpha == 1)
        {
            TweenAlpha.Begin(tip, 0.3f, 0);
            return;
        }
        // Items left of centre get the tip on their right, 87 units out, with the arrow mirrored
        // at x = 3. Other items get it on their left, shifted by the tip background's width, with
        // the arrow at its right edge. The tip sits half the background height above the item; for
        // example, height 200 and an item at (-150, 40) put the tip at (-63, 140).
        if (item.transform.localPosition.x < 0)
        {
            tipsArrow.transform.localPosition = new Vector3(3,
                                                            -bg_tips.GetComponent<UISprite>().height / 2);
            tipsArrow.transform.localScale = new Vector3(-1, 1, 1);
            tip.transform.localPosition = new Vector3(item.transform.localPosition.x + 87,
                                                      item.transform.localPosition.y + bg_tips.GetComponent<UISprite>().height / 2, 0);
        }
        else
        {
            tipsArrow.transform.localPosition = new Vector3(bg_tips.GetComponent<UISprite>().width,
                                                            -bg_tips.GetComponent<UISprite>().height / 2);
            tipsArrow.transform.localScale = new Vector3(1, 1, 1);
            tip.transform.localPosition = new Vector3(item.transform.localPosition.x - bg_tips.GetComponent<UISprite>().width,
                                                      item.transform.localPosition.y + bg_tips.GetComponent<UISprite>().height / 2, 0);
        }
        MedalItem medalItem = item.GetComponent<MedalItem>();
        txt_name.GetComponent<UILabel>().text = medalItem.info.name;

        // A level of 0 or below marks the medal as not yet active: the tip shows a fixed text, no
        // level and no progress bar.
        if (medalItem.currentLevel > 0)
        {
            txt_des.GetComponent<UILabel>().text = MedalConfig.getMedalDes(medalItem.index, medalItem.currentLevel);
            txt_level.GetComponent<UILabel>().text = "Lv." + medalItem.currentLevel;
            levelProgress.GetComponent<ProgressBar>().currentProgress = MedalModel.getMedalProgress(medalItem.index);
            levelProgress.SetActive(true);
        }
        else {
            txt_des.GetComponent<UILabel>().text = "该神像暂未激活";
            txt_level.GetComponent<UILabel>().text = string.Empty;
            levelProgress.SetActive(false);
        }

        // Setting 0.5 first makes each fade-in start half visible, wherever the previous fade left
        // off.
        tip.GetComponent<UIPanel>().alpha = 0.5f;
        TweenAlpha.Begin(tip, 0.3f, 1);
    }

    void onCloseClick(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Removing the listener here as well covers closing before the list ever arrived.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.MEDAL_LIST, new EventDispatcher.EventCallback(OnMedalListReciever));
        tip.GetComponent<UIPanel>().alpha = 0;
        Destroy(gameObject);
    }

	void Update () {
        for (int i = 0; i < woodwens.Length; i++)
        {
            // Width is written only when it differs, so a steady background costs only the
            // comparison each frame.
            if (woodwens[i].GetComponent<UITexture>().width != background.GetComponent<UITexture>().width)
            {
                woodwens[i].GetComponent<UITexture>().width = background.GetComponent<UITexture>().width;
            }
        }
	}

}
