/*
 * Drives a four-tab shop screen. ShopItemDataManager holds a static catalogue of ShopItemData
 * entries filled through Init and InitList, and ShopController builds one scrolling grid per tab
 * from it. The controller also keeps the currency labels in step with UserModel and runs the
 * purchase flows. Start calls Init, which fills every empty tab grid once and picks the starting
 * tab. Tab toggles, page swipes and player-change events then end in updatePanel, which reloads
 * the shared shopItemData list for selectedIndex and rebuilds that tab. Item clicks open buyPanel
 * for in-game purchases or call PayManager.pay on the rmb tab, whose result comes back through
 * OnPayResult.
 */
using UnityEngine;
using LitJson;
using System;
using System.Collections;
using System.Collections.Generic;


public class ShopController : MonoBehaviour
{
	/// <summary>
	/// Tab indices, used both to index tabs and contents and as the argument to
	/// ShopItemDataManager.GetData, which matches catalogue type index + 1.
	/// </summary>
	public static int SHOP_TAB_HOT = 0;
	public static int SHOP_TAB_NORMAL = 1;
	public static int SHOP_TAB_MONEY = 2;
	public static int SHOP_TAB_RMB = 3;
	
	/// <summary>
	/// Number of item slots in one ShopProp row prefab, named item0 to item2; initTool relies on
	/// Find returning null for the next slot name to end a row.
	/// </summary>
	private const int ITEM_NUM = 3;
	
	
	public GameObject pagePanel;
	public GameObject pageGrid;
	public GameObject scrollView;
	
	public GameObject rmbLabel;
	public GameObject moneyLabel;
	
	public GameObject liaoliBg;
	public GameObject shopBg;
	
	public GameObject buyPanel;
	public GameObject buyItemName;
	public GameObject buyItemShop;
	public GameObject buyItemIcon;
	public GameObject buyItemLimit;
	public GameObject buyOldPrice;
	public GameObject buyItemSale;
	public GameObject buyItemPrice;
	
	public GameObject buyItemSub;
	public GameObject buyItemAdd;
	public GameObject buyItemNum;

    public GameObject buyMask;
	
	public GameObject[] tabs;
	public GameObject[] contents;
	
	/// <summary>
	/// Last currency values shown, kept so updateInfo can animate the labels from the old amount to
	/// the new one.
	/// </summary>
	private int nowRmb;
	private int nowMoney;
	
	/// <summary>
	/// True once the current drag has been routed to the horizontal or a vertical scroller; while
	/// set, onDragScrollView keeps that choice instead of re-deciding on every delta.
	/// </summary>
	private bool isDrag = false;
	
	/// <summary>
	/// Index of the active tab into tabs and contents; tabChange sets it to -1 while it searches
	/// for the toggled tab.
	/// </summary>
	private int selectedIndex;
	/// <summary>
	/// Quantity in the open buy panel, kept at 1 or more by onChangBuy.
	/// </summary>
	private int buyItemCount;
	private ShopItemData selectBuyItem;
	
	/// <summary>
	/// Sorted catalogue type ids from GetTypes; its Count bounds the tab loops, so tabs and
	/// contents must have at least that many entries.
	/// </summary>
	private List<int> types;
	/// <summary>
	/// Item list of the tab being built or shown; initContent and updatePanel overwrite it, and
	/// every click handler indexes into it with the index captured at build time.
	/// </summary>
	private List<ShopItemData> shopItemData;
	
    /// <summary>
    /// Drag sources of each tab, retargeted together by changeScrollView; each init method clears
    /// and refills its own list.
    /// </summary>
    private List<GameObject> hotButtons = new List<GameObject>();
    private List<GameObject> toolButtons = new List<GameObject>();
	private List<GameObject> moneyButtons = new List<GameObject>();
    private List<GameObject> rmbButtons = new List<GameObject>();
    /// <summary>
    /// Card of the last clicked rmb item, destroyed by OnPayResult when that item may be bought
    /// only once.
    /// </summary>
    private GameObject selectRmbItem;
	
	/// <summary>
	/// The currency caches are set before Init so the first updateInfo call animates from the
	/// current value to itself.
	/// </summary>
	void Start()
    {
		nowRmb = (int)UserModel.rmb;
		nowMoney = (int)UserModel.money;
		Init();


		UIEventListener.Get(shopBg).onClick = delegate(GameObject button)
		{
			buyPanel.SetActive(false);
		};


		// Clicking the background or the drag area closes the buy panel.
		UIEventListener.Get(scrollView).onClick = delegate(GameObject button)
        {
			buyPanel.SetActive(false);
        };

		// The background drag area forwards drags the same way item buttons do, so empty space can
		// scroll the pages or the current list.
		UIEventListener.Get(scrollView).onDrag = delegate(GameObject button, Vector2 delta)
		{
			onDragScrollView(delta);
		};

		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
		
		// Momentum and stop callbacks of the page scroller let a swipe change the selected tab;
		// content scrollers only need their stop callback to clear isDrag.
		pagePanel.GetComponent<UIScrollView>().onMomentumMove = moveScrollView;
		pagePanel.GetComponent<UIScrollView>().onStoppedMoving = stopScrollView;
		
		for (int i = 0; i < contents.Length; i++)
		{
			contents[i].GetComponent<UIScrollView>().onStoppedMoving = stopContentScrollView;
		}
	}

	/// <summary>
	/// Routes a drag to one scroller. When the current target reports it should not move, the lock
	/// is released and the axis is chosen again: a delta of (12, 3) picks the horizontal page
	/// scroller, (2, 9) the vertical list of the selected tab. The target is then pressed if it is
	/// not already, so it takes over the drag at once.
	/// </summary>
	void onDragScrollView(Vector2 delta)
	{
		UIScrollView sv = scrollView.GetComponent<UIDragScrollView>().scrollView;
		if (sv != null && sv.getShouldMove() == false)
		{
			isDrag = false;
		}
		if (isDrag == false)
		{
			if (Math.Abs(delta.x) > Math.Abs(delta.y))
			{
				changeScrollView("horizontal");
			}
			else
			{
				changeScrollView("vertical");
			}
		}

		if (scrollView.GetComponent<UIDragScrollView>().scrollView.isPress == false)
		{
			scrollView.GetComponent<UIDragScrollView>().scrollView.Press(true);
		}
	}

	/// <summary>
	/// Removes the PLAYER_CHANGE listener added in Start, so the dispatcher no longer calls into a
	/// destroyed controller.
	/// </summary>
	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, playerChange);
	}

	/// <summary>
	/// After a player change the currency labels are animated to the new values and the selected
	/// tab is rebuilt.
	/// </summary>
	void playerChange(EventBase eb)
	{
		updateInfo();
		updatePanel();
	}

    /// <summary>
    /// Called while the page scroller moves. If the selected tab's page marker sprite has scrolled
    /// out of view, the first page whose marker is visible becomes selected, its toggle is set only
    /// if that tab is active, and that tab is rebuilt; while the marker stays visible nothing
    /// changes.
    /// </summary>
    public void moveScrollView()
    {
        UISprite sprite = pageGrid.transform.GetChild(selectedIndex).Find("Sprite").GetComponent<UISprite>();
        if (pagePanel.GetComponent<UIPanel>().IsVisible(sprite) == false)
        {
            for (int i = 0; i < pageGrid.transform.childCount; i++)
            {
                sprite = pageGrid.transform.GetChild(i).Find("Sprite").GetComponent<UISprite>();
                if (pagePanel.GetComponent<UIPanel>().IsVisible(sprite) == true)
                {
                    if (tabs[i].activeInHierarchy == true)
                    {
                        tabs[i].GetComponent<UIToggle>().value = true;
                    }
                    else
                    {
                        tabs[i].GetComponent<UIToggle>().value = false;
                    }
					selectedIndex = i;
					updatePanel();
                    break;
                }
            }
        }
    }

    /// <summary>
    ///  移动结束
    /// </summary>
    void stopScrollView()
    {
        // Clears the drag lock so the next drag chooses its axis anew, then syncs the selected tab
        // with the page the scroller settled on.
        isDrag = false;
        moveScrollView();
    }

    void stopContentScrollView()
    {
        isDrag = false;
    }
	
	/// <summary>
	/// Order matters here: currency labels, then every tab grid, then the mask width and grid
	/// layout, and only then the starting tab, whose toggle relies on the grids already existing.
	/// </summary>
	void Init()
	{
		updateInfo();
		initContent();
		
		OnAnchorMask();
		
		pageGrid.GetComponent<UIGrid>().Reposition();
		
		// AppParams.param carries the requested tab index, with -1 meaning none; a hidden
		// requested tab also falls back to the first catalogue type. Types are 1-based, so if
		// types[0] is 2 the tab at index 1 is toggled.
		int currentIndex = (int)gameObject.GetComponent<AppParams>().param;
		if(currentIndex != -1 && tabs[currentIndex].activeSelf == true)
		{
			tabs[currentIndex].GetComponent<UIToggle>().value = true;
		}
		else
		{
			tabs[types[0] - 1].GetComponent<UIToggle>().value = true;
		}

		buyPanel.SetActive(false);
	}
	
	public void OnCloseBuy()
	{
		buyPanel.SetActive(false);
	}
	
	/// <summary>
	/// Starts each label animation from the cached value to the current UserModel value, then
	/// stores the current values as the new start point.
	/// </summary>
	void updateInfo()
	{
		rmbLabel.GetComponent<LabelRun>().StartRun(nowRmb, (int)UserModel.rmb, 1);
		moneyLabel.GetComponent<LabelRun>().StartRun(nowMoney, (int)UserModel.money, 1);

		nowRmb = (int)UserModel.rmb;
		nowMoney = (int)UserModel.money;
	}

	/// <summary>
	/// Finds the toggled tab among the first types.Count tabs; if several report true, the highest
	/// index wins. With none toggled selectedIndex stays -1 and nothing is rebuilt.
	/// </summary>
	public void tabChange()
	{
		selectedIndex = -1;
		for(int i = 0;i<types.Count;i++)
		{
			if(tabs[i].GetComponent<UIToggle>().value == true)
			{
				selectedIndex = i;
			}
			else
			{
				

			}
		}

		if(selectedIndex != -1)
		{
			StartCoroutine(delayUpdatePanel());
		}
	}

	/// <summary>
	/// The rebuild waits until the end of the frame and then closes the buy panel.
	/// </summary>
	IEnumerator delayUpdatePanel()
	{
		yield return new WaitForEndOfFrame();
		updatePanel();
		buyPanel.SetActive(false);
	}
	
	/// <summary>
	/// Each content scroller is moved by the negative of its local y, bringing every list back to y
	/// zero. The page grid is then centred on the selected tab's content, and only that tab is
	/// rebuilt from fresh data.
	/// </summary>
	void updatePanel()
	{
		for (int i = 0; i < types.Count; i++)
		{
			Vector3 posScroll = contents[i].transform.localPosition;
			contents[i].GetComponent<UIScrollView>().MoveRelative(new Vector3(0, -posScroll.y, 0));
		}
		
		shopItemData = ShopItemDataManager.GetData(selectedIndex);
		
		// Needs selectedIndex to be a valid content index; -1 would fail here, which is why
		// tabChange only gets here with a found tab.
		pageGrid.GetComponent<UICenterOnChild>().CenterOn(contents[selectedIndex].transform);
		
		switch (selectedIndex)
		{
			case 0:
				updateHotPanel();
				break;
			case 1:
				updateToolPanel();
				break;
			case 2:
				updateMoneyPanel();
				break;
			case 3:
				updateRmbPanel();
				break;
			default:
				break;
		}
	}
	
	 /// <summary>
	 /// Points the background and every item button of all four tabs at one scroller: the page
	 /// panel for horizontal drags, or the selected tab's content for vertical ones. Any other
	 /// direction string assigns null.
	 /// </summary>
	 void changeScrollView(string direction)
	{
		isDrag = true;
		UIScrollView sv = null;
		if (direction == "horizontal")
		{
			sv = pagePanel.GetComponent<UIScrollView>();
		}
		else if (direction == "vertical")
		{
			sv = contents[selectedIndex].GetComponent<UIScrollView>();
		}
		
		scrollView.GetComponent<UIDragScrollView>().scrollView = sv;

        for (int i = 0; i < hotButtons.Count; i++)
        {
            hotButtons[i].GetComponent<UIDragScrollView>().scrollView = sv;
        }

		for (int i = 0; i < toolButtons.Count; i++)
		{
			toolButtons[i].GetComponent<UIDragScrollView>().scrollView = sv;
		}
		
		for (int i = 0; i < moneyButtons.Count; i++)
		{
			moneyButtons[i].GetComponent<UIDragScrollView>().scrollView = sv;
		}

		for (int i = 0; i < rmbButtons.Count; i++)
		{
			rmbButtons[i].GetComponent<UIDragScrollView>().scrollView = sv;
		}
	}

	/// <summary>
	/// Builds the grid of every catalogue type whose tab grid is still empty and skips grids that
	/// already hold children. shopItemData is reloaded per type, so afterwards it holds the last
	/// built type's list until updatePanel reloads it.
	/// </summary>
	void initContent()
	{
		types = ShopItemDataManager.GetTypes();

		for (int i = 0; i < types.Count; i++)
		{
            if (contents[i].transform.Find("grid").childCount > 0)
            {
                continue;
            }
			
			shopItemData = ShopItemDataManager.GetData(i);
			
			switch (i)
			{
                case 0:
                    updateHotPanel();
                    break;
				case 1:
					updateToolPanel();
					break;
				case 2:
					updateMoneyPanel();
					break;
				case 3:
					updateRmbPanel();
					break;
				default:
					break;
			}
		}
	}

    void updateHotPanel()
    {
        initHot();
    }

    /// <summary>
    /// Rebuilds the hot tab as one gift card per item. Existing children are destroyed immediately,
    /// always taking child 0 because destroying it shifts the rest down, so the grid is empty
    /// before Reposition. Items whose stop time has already passed are skipped, but the click
    /// handler keeps the catalogue index j, so clicks still match shopItemData.
    /// </summary>
    void initHot()
    {
        Transform content = contents[SHOP_TAB_HOT].transform.Find("grid");
        int childCount = content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            DestroyImmediate(content.GetChild(0).gameObject);
        }
        hotButtons.Clear();

        for (int j = 0; j < shopItemData.Count; j++)
        {
            DateTime dt;
            // The catalogue loader already drops items expired at load time; this check also hides
            // items that expired while the game has been running.
            if (shopItemData[j].stopbuytime != string.Empty &&
                DateTime.TryParse(shopItemData[j].stopbuytime, out dt))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[j].stopbuytime);
                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

            GameObject item = ResourceManager.inst.InstantiatePrefab("gui/ShopGift", content, null);
            Texture t = ResourceManager.inst.LoadTexture("Textures/" + shopItemData[j].icon);

            item.transform.Find("back").GetComponent<UITexture>().mainTexture = t;

            hotButtons.Add(item);

            // Copied into a local so each closure keeps its own item index rather than the loop
            // variable.
            int index = j;
            UIEventListener.Get(item).onClick = delegate(GameObject button)
            {
                shopItemClick(index);
            };

            UIEventListener.Get(item).onDrag = delegate(GameObject button, Vector2 delta)
            {
                onDragScrollView(delta);
            };
        }
        content.gameObject.GetComponent<UIGrid>().Reposition();
    }
	
	void updateToolPanel()
	{
		initTool();
	}
	
	/// <summary>
	/// Lays out the tool tab in rows of ITEM_NUM slots. For 7 items, rowCount is Ceiling(7 / 3) =
	/// 3, and the last row shows item0 only with its other slots hidden.
	/// </summary>
	void initTool()
	{
		Transform content = contents[SHOP_TAB_NORMAL].transform.Find("grid");
		int childCount = content.childCount;
		for (int i = 0; i < childCount; i++)
		{
			DestroyImmediate(content.GetChild(0).gameObject);
		}
		
		// Carries the next unplaced item between rows. When slot reaches 3, Find returns null and
		// the loop breaks with index already on that unplaced item, so the next row starts there.
		int index = 0;
		toolButtons.Clear();
        int rowCount = (int)Math.Ceiling((double)shopItemData.Count / ITEM_NUM);
		for (int i = 0; i < rowCount; i++)
		{
            GameObject item = ResourceManager.inst.InstantiatePrefab("gui/ShopProp", content, null);
			for (int t = 0; t < ITEM_NUM; t++)
			{
                
				item.transform.Find("item" +t).gameObject.SetActive(false);
                
			}
			int slot = 0;
			for (int j = index; j < shopItemData.Count; j++)
			{
				index = j;
				
				Transform fItem = item.transform.Find("item" + slot);
				if (fItem == null)
				{
					break;
				}
				
				ShopItemData data = shopItemData[j];

				fItem.gameObject.SetActive(true);
				fItem.Find("icon").GetComponent<UISprite>().spriteName = data.icon;
				fItem.Find("hight").GetComponent<UILabel>().text = data.price.ToString();
				// A stopbuycount of 0 means no purchase limit, so the limit badge is hidden.
				fItem.Find("limit").gameObject.SetActive(!(data.stopbuycount == 0));
				// discount is a multiplier, shown times ten: 0.8 appears as 8.
				fItem.Find("salenum").GetComponent<UILabel>().text = (data.discount * 10)+string.Empty;
                fItem.Find("count").GetComponent<UILabel>().text = data.num == 1 ? string.Empty : "x" + data.num;
				
				// The discounted price, for example 100 at 0.8 shows 80.
				fItem.Find("cheap").GetComponent<UILabel>().text = Convert.ToUInt32(data.price * data.discount)+string.Empty;

				// At a discount of exactly 1 the old price, strike line and sale badge are hidden,
				// and the currency icon and price move to fill the space.
				if (data.discount == 1)
				{
					fItem.Find("line").gameObject.SetActive(false);
					fItem.Find("hight").gameObject.SetActive(false);
					fItem.Find("sale").gameObject.SetActive(false);
					fItem.Find("salenum").gameObject.SetActive(false);
					
					fItem.Find("berg").localPosition = new Vector3(-40, -90, 0);
					fItem.Find("cheap").localPosition = new Vector3(10, -91, 0);
				}
				else
				{
					fItem.Find("line").gameObject.SetActive(true);
					fItem.Find("hight").gameObject.SetActive(true);
					fItem.Find("sale").gameObject.SetActive(true);
					fItem.Find("salenum").gameObject.SetActive(true);
					
					fItem.Find("berg").localPosition = new Vector3(-65, -90, 0);
					fItem.Find("cheap").localPosition = new Vector3(32, -91, 0);
				}
				
				toolButtons.Add(fItem.gameObject);
				
				int itemIndex = j;
				
				UIEventListener.Get(fItem.gameObject).onClick = delegate(GameObject button)
				{
					shopItemClick(itemIndex);
				};

				UIEventListener.Get(fItem.gameObject).onDrag = delegate(GameObject button, Vector2 delta)
				{
					onDragScrollView(delta);
				};
				
				slot++;
			}
		}
		
		content.gameObject.GetComponent<UIGrid>().Reposition();
	}
	
	void updateRmbPanel()
	{
		initRmb();
	}
	
	/// <summary>
	/// Rebuilds the rmb tab from the current shopItemData with the same clear, skip-expired and
	/// Reposition steps as the other tabs.
	/// </summary>
	void initRmb()
	{
		Transform content = contents[SHOP_TAB_RMB].transform.Find("grid");
		int childCount = content.childCount;
		for (int i = 0; i < childCount; i++)
		{
			DestroyImmediate(content.GetChild(0).gameObject);
		}
		rmbButtons.Clear();
		
		for (int j = 0; j < shopItemData.Count; j++)
		{
            DateTime dt;
            if (shopItemData[j].stopbuytime != string.Empty && 
                DateTime.TryParse(shopItemData[j].stopbuytime, out dt))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[j].stopbuytime);
                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

            // Only the first three items have a payment id here; for any later item rmbID stays
            // empty.
            string rmbID = string.Empty;
		    // On the CMCC platform the plain payment id is looked up, elsewhere the FIRST variant.
		    if (j == 0)
		    {
		        if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
		        {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE);
		        }
                else
		        {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST);
		        }
		    }
            else if (j == 1)
		    {
                if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO);
                }
                else
                {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO_FIRST);
                }
		    }
            else if (j == 2)
            {
                if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE);
                }
                else
                {
                    rmbID = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE_FIRST);
                }
            }

			GameObject item = ResourceManager.inst.InstantiatePrefab("gui/ShopRmb", content, null);
            // The fanbei badge shows until that payment id has been recorded as paid in UserModel.
            item.transform.Find("gameobject").Find("fanbei").gameObject.SetActive(!UserModel.isForeverRmbPay(rmbID));
            item.transform.Find("gameobject").Find("icon").GetComponent<UISprite>().spriteName = shopItemData[j].icon;
            item.transform.Find("gameobject").Find("money").GetComponent<UILabel>().text = shopItemData[j].num + string.Empty;
            item.transform.Find("gameobject").Find("extrapanel").gameObject.SetActive(!(shopItemData[j].extra == 0));
			// Bonus amounts of 10000 or more are divided by 10000 with integer division and given
			// a suffix, so 25000 shows as 2 and the suffix; smaller amounts show as they are.
			string extra = shopItemData[j].extra >= 10000 ? (shopItemData[j].extra / 10000) + "万" : shopItemData[j].extra + string.Empty;
            item.transform.Find("gameobject").Find("extrapanel").Find("extra").GetComponent<UILabel>().text = extra;
			GameObject buyButton = item.transform.Find("gameobject").Find("buy").gameObject;
			buyButton.transform.Find("berg").GetComponent<UILabel>().text = shopItemData[j].price + string.Empty;
			rmbButtons.Add(buyButton);
			
			int index = j;

            // Remembers which card was clicked so OnPayResult can remove it.
            UIEventListener.Get(buyButton).onClick = delegate(GameObject button)
            {
                selectRmbItem = item;
                PayRmbClick(index);
            };

            UIEventListener.Get(buyButton).onDrag = delegate(GameObject button, Vector2 delta)
            {
                onDragScrollView(delta);
            };
		}

        content.gameObject.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Starts a real-money payment for one of the first three items. The PAY_RESULT listener is
	/// added before paying and removed by OnPayResult. The FIRST id is used off CMCC; once that id
	/// is recorded as paid, the plain id is charged instead. Indices of 3 or more only register the
	/// listener and store the item.
	/// </summary>
	private void PayRmbClick(int index)
	{
		if (index < shopItemData.Count)
		{
			EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
            selectBuyItem = shopItemData[index];
		    if (index == 0)
		    {
                string id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE_FIRST);
                if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                    id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE);
                }

                if (UserModel.isForeverRmbPay(id))
                {
                    PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_DIAMOND_ONE), string.Empty);
                }
                else
                {
                    PayManager.pay(id, string.Empty);
                }
		    }
		    else if (index == 1)
		    {
                string id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO_FIRST);
                if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                    id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO);
                }

                if (UserModel.isForeverRmbPay(id))
		        {
		            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_DIAMOND_TWO), string.Empty);
		        }
		        else
		        {
		            PayManager.pay(id, string.Empty);
		        }
		    }
            else if (index == 2)
            {
                string id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE_FIRST);
                if (PayTable.inst.platform == PayTable.PLATFORM_CMCC)
                {
                    id = PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE);
                }

                if (UserModel.isForeverRmbPay(id))
                {
                    PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_DIAMOND_THREE), string.Empty);
                }
                else
                {
                    PayManager.pay(id, string.Empty);
                }
            }
		}
	}
	
	/// <summary>
	/// The listener removes itself first, so each payment gets one result.
	/// </summary>
	private void OnPayResult(EventBase e)
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, OnPayResult);
		
		PayResult result = (PayResult)e.eventValue;
		if (result.type == PayResult.PAY_SUCCESS)
		{
			// Diamonds granted are looked up from the payment id, not from the item's num.
			int rmb = PayTable.inst.lookupCount(result.id);

		    // Records the id in the JSON map in UserModel.rmbPay with the value "1", starting from
		    // an empty object if the stored text does not parse, so later checks treat the id as
		    // paid.
		    if (UserModel.isForeverRmbPay(result.id) == false)
		    {
		        JSONNode rmbPayJson = JSONNode.Parse(UserModel.rmbPay);
		        if (rmbPayJson == null)
		        {
		            rmbPayJson = JSONNode.Parse("{}");
		        }
                rmbPayJson.Add(result.id, "1");
		        SqliteManager.Instance.UpdateRmbPayInfo(rmbPayJson.ToString());
		    }

            // The new balance is written as the current rmb plus the granted amount, tagged with
            // the shop payment source and the payment id.
            SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + rmb, (int) UserModel.db_source.商城支付, result.id);
            // Items limited to one purchase are removed from the grid by rebuilding the tab after
            // the purchase.
            if (selectBuyItem.stopbuycount == 1)
            {
                Destroy(selectRmbItem);
                initRmb();
            }
        }
	}
	
	void updateMoneyPanel()
	{
		initMoney();
	}
	
	/// <summary>
	/// Rebuilds the money tab; unlike the rmb tab its buy buttons open the in-game buy panel
	/// through shopItemClick.
	/// </summary>
	void initMoney()
	{
		Transform content = contents[SHOP_TAB_MONEY].transform.Find("grid");
		int childCount = content.childCount;
		for (int i = 0; i < childCount; i++)
		{
			DestroyImmediate(content.GetChild(0).gameObject);
		}
		moneyButtons.Clear();
		
		
		for (int j = 0; j < shopItemData.Count; j++)
		{
            DateTime dt;
            if (shopItemData[j].stopbuytime != string.Empty &&
                DateTime.TryParse(shopItemData[j].stopbuytime, out dt))
            {
                DateTime stopTime = DateTime.Parse(shopItemData[j].stopbuytime);
                if (DateTimeUtil.GetUnixTimeDetail(stopTime) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
                {
                    continue;
                }
            }

			GameObject item = ResourceManager.inst.InstantiatePrefab("gui/ShopMoney", content, null);
            item.transform.Find("gameobject").Find("icon").GetComponent<UISprite>().spriteName = shopItemData[j].icon;
            item.transform.Find("gameobject").Find("money").GetComponent<UILabel>().text = shopItemData[j].num + string.Empty;
            item.transform.Find("gameobject").Find("extrapanel").gameObject.SetActive(!(shopItemData[j].extra == 0));
			string extra = shopItemData[j].extra >= 10000 ? (shopItemData[j].extra / 10000) + "万" : shopItemData[j].extra + string.Empty;
            item.transform.Find("gameobject").Find("extrapanel").Find("extra").GetComponent<UILabel>().text = extra;

		    int index = j;

			GameObject buyButton = item.transform.Find("gameobject").Find("buy").gameObject;
			moneyButtons.Add(buyButton);
			buyButton.transform.Find("berg").GetComponent<UILabel>().text = shopItemData[j].price + string.Empty;
		    UIEventListener.Get(buyButton).onClick = delegate(GameObject button)
		    {
                shopItemClick(index);
		    };

            UIEventListener.Get(buyButton).onDrag = delegate(GameObject button, Vector2 delta)
            {
                onDragScrollView(delta);
            };
		}
		content.gameObject.GetComponent<UIGrid>().Reposition();
	}
	
	/// <summary>
	/// Opens the buy panel for an item of the current list, ignoring indices past its end. Starting
	/// from 0, onChangBuy(1) sets the quantity to 1 and refreshes the labels and buttons, then the
	/// open tween is replayed from its start.
	/// </summary>
	void shopItemClick(int index)
	{
		if (index < shopItemData.Count)
		{
			selectBuyItem = shopItemData[index];
			buyItemCount = 0;
			onChangBuy(1);
			
			buyPanel.SetActive(true);
			buyPanel.GetComponent<UITweener>().enabled = true;
			buyPanel.GetComponent<UITweener>().ResetToBeginning();
			buyPanel.GetComponent<UITweener>().PlayForward();

            // Only the tool tab uses the item's sprite icon; other tabs show its png sprite.
            if (selectedIndex == SHOP_TAB_NORMAL)
            {
                buyItemShop.SetActive(false);
                buyItemIcon.SetActive(true);
                buyItemIcon.GetComponent<UISprite>().spriteName = selectBuyItem.icon;
            }
            else
            {
                buyItemIcon.SetActive(false);
                buyItemShop.SetActive(true);
                buyItemShop.GetComponent<UISprite>().spriteName = selectBuyItem.png;
            }

		    int buyCount = 0;
            ShopLog shopLog = ShopLogManager.GetShopLogByID(selectBuyItem.id);
		    if (shopLog != null)
		    {
		        buyCount = shopLog.count;
		    }
            // The limit label shows the purchases left, so a limit of 5 with 2 already logged
            // shows 3; with no limit it is blank.
            buyItemLimit.GetComponent<UILabel>().text = selectBuyItem.stopbuycount == 0 ? string.Empty : "限购 " + (selectBuyItem.stopbuycount - buyCount) +"个";
			buyItemSale.GetComponent<UILabel>().text = selectBuyItem.price + string.Empty;

            buyOldPrice.gameObject.SetActive(!(selectBuyItem.discount == 1));
		}
	}

    /// <summary>
    /// Sizes the mask to the shop background width.
    /// </summary>
    public void OnAnchorMask()
    {
        buyMask.GetComponent<UISprite>().width = shopBg.GetComponent<UITexture>().width;
    }
	
	/// <summary>
	/// Shortcuts from the currency labels: switch to the rmb or money tab only if that tab is
	/// active.
	/// </summary>
	public void OnClickAddRmb()
	{
        if (tabs[SHOP_TAB_RMB].activeSelf)
        {
            tabs[SHOP_TAB_RMB].GetComponent<UIToggle>().value = true;
            tabChange();
        }
	}
	
	public void OnClickAddMoney()
	{
        if (tabs[SHOP_TAB_MONEY].activeSelf)
        {
            tabs[SHOP_TAB_MONEY].GetComponent<UIToggle>().value = true;
            tabChange();
        }
	}
	
	/// <summary>
	/// Hands the selected item id and quantity to ItemManager, then closes the panel.
	/// </summary>
	public void OnBuyItemClick()
	{
		ItemManager.BuyItem(transform, selectBuyItem.id, buyItemCount);
		buyPanel.SetActive(false);
	}
	
	public void OnSubClick()
	{
		onChangBuy(0);
	}
	
	public void OnAddClick()
	{
		onChangBuy(1);
	}
	
	/// <summary>
	/// Type 0 decreases the quantity, any other value increases it. The result is clamped to at
	/// least 1 and, when a limit exists, to at most stopbuycount.
	/// </summary>
	void onChangBuy(int type)
	{
		if (type == 0)
		{
			buyItemCount--;
		}
		else
		{
			buyItemCount++;
		}
		
		if (buyItemCount < 1)
		{
			buyItemCount = 1;
		}
		
		if (selectBuyItem.stopbuycount > 0 && buyItemCount > selectBuyItem.stopbuycount)
		{
			buyItemCount = selectBuyItem.stopbuycount;
		}

	    int buyCount = 0;
        ShopLog shopLog = ShopLogManager.GetShopLogByID(selectBuyItem.id);
	    if (shopLog != null)
	    {
	        buyCount = shopLog.count;
	    }
		
		buyItemSub.GetComponent<UIButton>().isEnabled = buyItemCount <= 1 ? false : true;
        // The add button is disabled once the quantity reaches the purchases left: with a limit of
        // 5 and 2 logged, it turns off at 3.
        buyItemAdd.GetComponent<UIButton>().isEnabled = selectBuyItem.stopbuycount == 0 ? true : (buyItemCount >= (selectBuyItem.stopbuycount - buyCount)) ? false : true;
		
		buyItemNum.GetComponent<UILabel>().text = buyItemCount +string.Empty;
		// Total is price times discount times quantity, for example 100 at 0.8 for 3 gives 240.
		buyItemPrice.GetComponent<UILabel>().text = (selectBuyItem.price * selectBuyItem.discount * buyItemCount) + string.Empty;

        // On the money tab the name shows the quantity; elsewhere it shows num times quantity, so
        // 3 packs of 10 show x30.
        if (selectedIndex == SHOP_TAB_MONEY)
        {
            buyItemName.GetComponent<UILabel>().text = selectBuyItem.name + "x" + buyItemCount;
        }
        else
        {
            buyItemName.GetComponent<UILabel>().text = selectBuyItem.name + "x" + selectBuyItem.num * buyItemCount;
        }
	}
	
	public void OnClickClose()
	{
		GameObject.DestroyObject(gameObject);
	}
	
	void Update()
	{
		
	}
}


/// <summary>
/// One catalogue entry. discount is a price multiplier where 1 means no sale, stopbuycount 0 means
/// unlimited, and an empty stopbuytime means no end date.
/// </summary>
public class ShopItemData
{
	public int id;
	public int type;
	public int itemID;
	public string name;
	public string icon;
	public string png;
	public string description;
	public int num;
	public int payment;
	public int price;
	public float discount;
	public int extra;
    public int stopbuycount;
    public string stopbuytime;
	public Dictionary<int, int> itemList = new Dictionary<int, int>();
	
	public ShopItemData(int _id, int _type, int _itemID, string _name, string _icon, string _png, 
	                       string _description, int _num, int _payment, int _price, 
	                       float _discount, int _extra, int _stopbuycount,string _stopbuytime)
	{
		id = _id;
		type = _type;
		itemID = _itemID;
		name = _name;
		icon = _icon;
		png = _png;
		description = _description;
		num = _num;
		payment = _payment;
		price = _price;
		discount = _discount;
		extra = _extra;
        stopbuycount = _stopbuycount;
        stopbuytime = _stopbuytime;
	}

	/// <summary>
	/// Adds a contained item only for a new key; a repeated key keeps its first count.
	/// </summary>
	public void SetItemList(int type, int num)
	{
		if (!itemList.ContainsKey(type))
		{
			itemList.Add(type, num);
		}
	}
}


/// <summary>
/// Static catalogue shared by every shop screen, filled once through Init and InitList and read by
/// ShopController.
/// </summary>
public class ShopItemDataManager
{
	private static List<int> _shopType = new List<int>();
    private static List<ShopItemData> _shopItemData = new List<ShopItemData>();
	
	/// <summary>
	/// Entries whose stop time has already passed are dropped at load, and each new type is added
	/// once to the type list.
	/// </summary>
	public static void Init(int id, int type, int itemid, string name,string icon,string png,string description,int num,int payment,int price,float discount,int extra, int stopbuycount,string stopbuytime)
	{
        if (stopbuytime != string.Empty)
        {
            var dt = DateTime.Parse(stopbuytime);
            if (DateTimeUtil.GetUnixTimeDetail(dt) < DateTimeUtil.GetUnixTimeDetail(DateTime.Now))
		    {
                return;
		    }
        }

		if (!_shopType.Contains(type))
		{
		    _shopType.Add(type);
		}
		
		ShopItemData dataItem = new ShopItemData(id, type, itemid, name, icon, png, description, num, payment,
		                                                price, discount, extra, stopbuycount, stopbuytime);
		_shopItemData.Add(dataItem);
    }

	/// <summary>
	/// Attaches a contained item to the first entry with the given id; unknown ids are ignored.
	/// </summary>
	public static void InitList(int id, int type, int num)
	{
		foreach (ShopItemData tempData in _shopItemData)
		{
		    if (tempData.id == id)
		    {
		        tempData.SetItemList(type, num);
		        break;
		    }
		}
	}
	
	/// <summary>
	/// Sorts the type list ascending in place and returns the stored list itself rather than a
	/// copy.
	/// </summary>
	public static List<int> GetTypes()
    {
        _shopType.Sort(onSort);
        return _shopType;
	}
	
	private static int onSort(int left, int right)
	{
		return left - right;
	}

    private static int onBackSort(ShopItemData left, ShopItemData right)
    {
        return right.id - left.id;
    }
	
	/// <summary>
	/// Tab index type shows catalogue type type + 1, so tab 0 lists type 1. The normal tab is
	/// sorted by id from highest to lowest, other tabs keep load order.
	/// </summary>
	public static List<ShopItemData> GetData(int type)
	{
		List<ShopItemData> tempList = new List<ShopItemData>();
		foreach(ShopItemData tempData in _shopItemData)
		{
		    if (tempData.type == type + 1)
		    {
		        tempList.Add(tempData);
		    }
		}

        if (type == ShopController.SHOP_TAB_NORMAL)
        {
            tempList.Sort(onBackSort);
        }

		return tempList;
	}

	/// <summary>
	/// Returns the first entry with this id, or null.
	/// </summary>
	public static ShopItemData GetShopItemData(int id)
	{
		ShopItemData temp = null;
	    foreach(ShopItemData tempData in _shopItemData)
		{
            if (tempData.id == id)
            {
                temp = tempData;
                break;
            }
		}

	    return temp;
	}

    /// <summary>
    /// Returns the first entry for this item that has no discount, no purchase limit and no stop
    /// time, or null.
    /// </summary>
    public static ShopItemData GetShopTypeNormalData(int itemID)
    {
        ShopItemData temp = null;
        foreach (ShopItemData tempData in _shopItemData)
        {
            if (tempData.itemID == itemID && tempData.discount == 1f && tempData.stopbuycount ==0 && tempData.stopbuytime == string.Empty)
            {
                temp = tempData;
                break;
            }
        }

        return temp;
    }
}
