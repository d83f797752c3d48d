/*
 * Panel offering to buy the third pre-battle item. Start shows the item's icon and its price,
 * which is halved while the daily sale is unused. The next button closes the panel and resumes the
 * game. The start button charges the money, records the daily sale, marks the item as selected and
 * resumes the game.
 */
using UnityEngine;
using LitJson;

public class HelpUsePanel : MonoBehaviour
{
    public static bool isUseAddStep = false;
    public GameObject itemContainer;
    public GameObject num;
    public GameObject btn_next;
    public GameObject btn_start;
    public GameObject salePanel;
    // Use this for initialization
    void Start()
    {
        isUseAddStep = false;
        // The sale panel shows only while the daily item_gold sale is still unused.
        salePanel.SetActive(!UserModel.isEverydaySale("item_gold"));
        ItemData data = ItemDataManager.getData(MainController.mUsedItem[2]);
        itemContainer.transform.Find("tool").GetComponent<UISprite>().spriteName = data.png;
        // Integer division, so a price of 25 shows as 12.
        num.transform.GetComponent<UILabel>().text = !UserModel.isEverydaySale("item_gold") ? data.price / 2 + string.Empty : data.price + string.Empty;
        UIEventListener.Get(btn_next).onClick = OnNextClick;
        UIEventListener.Get(btn_start).onClick = OnStartClick;
    }

    private void OnNextClick(GameObject btn)
    {
        Destroy(this.gameObject);
        if (GameController.instObj != null)
        {
            GameController.instObj.isActive = true;
            GameController.onGameReady.Call();
        }
    }

    private void OnStartClick(GameObject btn)
    {
        ItemData data = ItemDataManager.getData(MainController.mUsedItem[2]);
		// Must match the price shown in Start.
		int needCost = !UserModel.isEverydaySale("item_gold") ? data.price / 2 : data.price;
		// Without enough money a tip is shown and nothing is bought.
		if (needCost <= UserModel.money) {
			// The 21 is passed to UpdateUserMoney as it stands.
			SqliteManager.Instance.UpdateUserMoney(UserModel.money - needCost, 21);
		} else {
			PopManager.showtipsbig(gameObject.transform, 1);
			return;
		}
        if (!UserModel.isEverydaySale("item_gold"))
        {
            // Falls back to an empty object when the stored record does not parse, then marks
            // item_gold as used so the next purchase is at full price.
            JSONNode node = JSONNode.Parse(UserModel.firstSale);
            if (node == null)
            {
                node = JSONNode.Parse("{}");
            }
            node.Add("item_gold", "1");
            SqliteManager.Instance.UpdateUserEverydaySale(node.ToString());
        }
        // Static, so other code can read the purchase; Start resets it to false.
        isUseAddStep = true;
        StartBattleController.mSelectItem[2] = true;
        if (GameController.instObj != null)
        {
            GameController.instObj.isActive = true;
            GameController.onGameReady.Call();
        }
        GameController.loseCnt = 0;
        GameController.lastSceneid = 0;
        Destroy(this.gameObject);
    }

    // Update is called once per frame
    void Update()
    {

    }
}
