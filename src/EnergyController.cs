/*
 * Runs the energy panel: it shows current energy, bottle counts, a recharge countdown and a
 * diamond price, and lets the player use energy bottles, fill energy with diamonds or buy big
 * bottles. Start freezes the game and subscribes to item and player change events, and each of
 * those events reruns updateEnergy, which recomputes every label and decides which subpanels are
 * visible. The action handlers write through SqliteManager and ItemManager and do not refresh
 * labels themselves; the labels change only when updateEnergy runs again. Update counts the
 * recharge time down locally between events, and OnDestroy unsubscribes and unfreezes. The buy
 * subpanel keeps the chosen shop item and count in fields shared by updateBuyPanel and onChangBuy.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using LitJson;

public class EnergyController : MonoBehaviour
{
    // 买体力瓶子和钻石比率
    private const int ENERGY_PRICE = 6;
    /// <summary>
    /// Item IDs of the three energy bottles; onUseItem maps 31 to 1 point, 32 to 5 points and any
    /// other ID to 30 points.
    /// </summary>
    private const int IS_TYPE_PBS = 31;
    private const int IS_TYPE_PBM = 32;
    private const int IS_TYPE_PBB = 33;

    public GameObject addEnergy;//添加精力面板
    public GameObject keepPlay;//继续游戏
    public GameObject buyEnergyRmb;//用钻石买精力数量label
    public GameObject smallConsumeItem;//1点精力
    public GameObject middleConsumeItem;//精力瓶子+ 5点精力
    public GameObject bigConsumeItem;//大精力瓶子 + 30点力
    public GameObject smallEnergyBg;//小精力数量背景
    public GameObject smallEnergy;//小精力数量
    public GameObject middleEnergyBg;//中精力数量背景
    public GameObject middleEnergy;//中精力数量
    public GameObject bigEnergyBg;//大精力数量背景
    public GameObject bigEnergy;//大精力数量
    public GameObject addOne;//加一点体力
    public GameObject addFive;//加5点体力
    public GameObject freeButton;//好友赠送体力瓶
    public GameObject currEnergy;//当前精力值
    public GameObject description;//描述
    public GameObject flashSprite;
    public GameObject buyRmbPanel;
    public GameObject freeLabel;

    // 购买物品
    public GameObject buyPanel;//购买界面
    public GameObject itemName;//名称
    public GameObject itemIcon;//图标
    public GameObject subButton;//减按钮
    public GameObject addButton;//增加按钮
    public GameObject itemCount;//购买数量
    public GameObject itemLimit;//限购数量
    public GameObject pricePanel;//购买价格
    public GameObject itemSale;//原价
    public GameObject itemPrice;//现价
    public GameObject buyMask;
    public GameObject energyMask;
    public GameObject salePanel;

    /// <summary>
    /// Energy value the running-number animation starts from; updateEnergy reads it back from the
    /// label when a change arrives mid-animation.
    /// </summary>
    private int nowenergy;//当前精力值（跳动）
    /// <summary>
    /// Seconds left until energy is full, floored at 0 and counted down by Update.
    /// </summary>
    private int replayEnergyTime = 0;//回复精力时间
    private int buyItemCount;//要购买的物品的数量
    private ShopItemData selectBuyItem = null;//要购买的物品
    /// <summary>
    /// Time accumulated since the last one-second countdown tick in Update.
    /// </summary>
    private float second;

    void Start()
    {
        // 冻结游戏界面
        if(GameController.instObj != null)
        {
            // Paired with UnFreeze in OnDestroy, so each panel instance freezes the game once and
            // releases it once.
            GameController.instObj.Freeze();
        }
			
        // Seeding with the stored value makes the first StartRun in updateEnergy run from energy
        // to the same energy, so no count-up plays on open.
        nowenergy = (int)UserModel.energy;
        updateEnergy();

        // Called before buttons are bound; it only copies the width of energyMask to buyMask.
        OnAnchorMask();

        // 购买物品
        UIEventListener.Get(buyPanel.transform.FindChild("back").gameObject).onClick = delegate(GameObject button)
        {
            buyPanel.SetActive(false);
        };
        // The buy panel's tween stays off until updateBuyPanel enables, resets and plays it, so it
        // does not animate on panel open.
        buyPanel.GetComponent<UITweener>().enabled = false;
        UIEventListener.Get(smallConsumeItem).onClick = OnUseSmallItem;
        UIEventListener.Get(middleConsumeItem).onClick = OnUseMiddleItem;
        UIEventListener.Get(bigConsumeItem).onClick = OnUseBigItem;

        // 添加体力物品数量变化时间监听
        EventDispatcher.Instance().addEventListener(ModuleEvent.ITEM_CHANGE, onItemChange);

        // 添加用户信息监听
        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);

    }

    public void OnAnchorMask()
    {
        buyMask.GetComponent<UISprite>().width = energyMask.GetComponent<UISprite>().width;
    }

    /// <summary>
    /// 点击使用单点精力
    /// </summary>
    /// <param name="button">Button.</param>
    void OnUseSmallItem(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        onUseItem(IS_TYPE_PBS);
    }

    /// <summary>
    /// 点击使用中点精力
    /// </summary>
    /// <param name="button">Button.</param>
    void OnUseMiddleItem(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        onUseItem(IS_TYPE_PBM);
    }

    /// <summary>
    /// 点击使用大点精力
    /// </summary>
    /// <param name="button">Button.</param>
    void OnUseBigItem(GameObject button)
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        onUseItem(IS_TYPE_PBB);
    }

    /// <summary>
    /// Uses one bottle of the given ID if the player has any and energy is below the maximum. The
    /// bottle's value is added to the current energy and written through SqliteManager without a
    /// cap, so energy can end above the maximum: for example 29 plus a 30-point bottle writes 59
    /// with a maximum of 30. OnAddEnergy clamps costEnergy for that case.
    /// </summary>
    void onUseItem(int itemID)
    {
        int energy = 0;
        int count = ItemManager.GetCountByItemID(itemID);
        Vector3 pos = new Vector3();
        if (itemID == IS_TYPE_PBS)
        {
            energy = 1;
            pos = smallConsumeItem.transform.localPosition;
        }
        else if (itemID == IS_TYPE_PBM)
        {
            energy = 5;
            pos = middleConsumeItem.transform.localPosition;
        }
        else
        {
            energy = 30;
            pos = bigConsumeItem.transform.localPosition;
        }

        // With no bottles of this kind a tip panel is shown instead. When energy is already full,
        // notice 31 is shown and nothing is consumed.
        if (count > 0)
        {
            if (UserModel.energy >= UserModel.getMaxEnergy())
            {
                PopManager.showNotice(31);
            }
            else
            {
                // The item is consumed before the energy is written, and both use the same itemID
                // and amount chosen above.
                ItemManager.UseItem(transform, itemID, 0, 1);
                SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + energy, 2);

                // 使用物品球动画
                flashSprite.SetActive(true);
                // Flies the flash sprite to a fixed point over half a second, then hides it when
                // the tween finishes.
                TweenPosition tid = TweenPosition.Begin(flashSprite, 0.5f, new Vector3(-210f, 210f, 0f));
                EventDelegate.Add(tid.onFinished, delegate ()
                {
                    flashSprite.SetActive(false);
                });
            }
        }
        else
        {
            PopManager.showtipsbig(gameObject.transform, 2);
        }
    }

    void OnDestroy(){
        // 解冻游戏
        if(GameController.instObj != null) 
        {
            GameController.instObj.UnFreeze ();
        }

       
        // 移除添加体力物品数量改变事件
        EventDispatcher.Instance().removeEventListener(ModuleEvent.ITEM_CHANGE, onItemChange);

        // 移除用户信息监听
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);
    }

    /// <summary>
    /// 用户信息发生改变
    /// </summary>
    /// <param name="eb">Eb.</param>
    void onPlayerChange(EventBase eb)
    {
        updateEnergy();
    }

    /// <summary>
    /// 物品数量发生改变
    /// </summary>
    /// <param name="eb">Eb.</param>
    void onItemChange(EventBase eb)
    {
        updateEnergy();
    }

    /// <summary>
    /// Recomputes all panel state from UserModel and ItemManager, and is run on open and on every
    /// item or player change.
    /// </summary>
    void updateEnergy()
    {   
        // The countdown is the stored full-energy time minus now; a past time gives 0, which stops
        // Update's ticking.
        int curTime = Convert.ToInt32(DateTimeUtil.GetUnixTime(DateTime.Now));
        replayEnergyTime = (int)UserModel.replayEnergyTime - curTime;
        replayEnergyTime = replayEnergyTime  < 0 ? 0 : replayEnergyTime;
        // 购买精力所需钻石
        buyEnergyRmb.GetComponent<UILabel>().text = ((int)UserModel.getMaxEnergy() - (int)UserModel.energy) * ENERGY_PRICE * (!UserModel.isEverydaySale("energy_diamond") ? .5 : 1) + "";
        // When energy changed while the number was still running, the animation restarts from the
        // value currently shown instead of the old start value, so the count does not jump back.
        if(currEnergy.GetComponent<UILabel>().text != null && nowenergy != (int)UserModel.energy) {
            nowenergy = Int32.Parse(currEnergy.GetComponent<UILabel>().text);//跑动
        }
        currEnergy.GetComponent<EnergyRun>().StartRun(nowenergy, (int)UserModel.energy, 1.0f);
       
        // 小精力数量
        int epCount = ItemManager.GetCountByItemID(IS_TYPE_PBS);
        // Each bottle count badge and its background are hidden at zero and shown with the count
        // otherwise.
        smallEnergyBg.SetActive(epCount > 0);
        smallEnergy.SetActive(epCount > 0);
        smallEnergy.GetComponent<UILabel>().text = epCount + "";

        // 中精力数量
        epCount = ItemManager.GetCountByItemID(IS_TYPE_PBM);
        middleEnergyBg.SetActive(epCount > 0);
        middleEnergy.SetActive(epCount > 0);
        middleEnergy.GetComponent<UILabel>().text = epCount + "";

        // 大精力数量
        epCount = ItemManager.GetCountByItemID(IS_TYPE_PBB);
        bigEnergyBg.SetActive(epCount > 0);
        bigEnergy.SetActive(epCount > 0);
        bigEnergy.GetComponent<UILabel>().text = epCount + "";

        // 任意好友赠送体力数量
        freeButton.SetActive(FriendManager.GetFriendGetEnergyCount() < 10);

        //是否是免费体力
        bool isFreeEnergy = (bool)GetComponent<AppParams>().param;
        int maxEnergy = isFreeEnergy?5:(int)UserModel.getMaxEnergy();
        if((int)UserModel.energy >= maxEnergy)
        {
            keepPlay.SetActive(true);
            addEnergy.SetActive(false);
            salePanel.SetActive(false);
        }
        else
        {
            keepPlay.SetActive(false);
            addEnergy.SetActive(true);
            // Once energy_diamond is recorded as paid, filling costs diamonds: the price panel
            // shows, and the sale badge shows only while the daily half price is unused. Before
            // that, the free label is shown, matching the no-cost first fill in OnAddEnergy.
            if(UserModel.isForeverRmbPay ("energy_diamond")) 
            {
                salePanel.SetActive(!UserModel.isEverydaySale("energy_diamond"));
                buyRmbPanel.SetActive(true);
                freeLabel.SetActive(false);
            }
            else
            {
                salePanel.SetActive(false);
                buyRmbPanel.SetActive(false);
                freeLabel.SetActive(true);
            }
        }

        // This uses the real maximum even in free-energy mode, so the text can say energy is not
        // full while keepPlay is shown.
        if(UserModel.energy >= UserModel.getMaxEnergy()) 
        {
            description.GetComponent<UILabel>().text = "你的精力已满！";
        }
        else//未满 
        {
            //当精力需要回满时
            description.GetComponent<UILabel>().text = DateTimeUtil.GetTimeString(replayEnergyTime, 3) + "后恢复至" + UserModel.getMaxEnergy() + "点精力";
        }
       

    }

    /// <summary>
    /// 钻石直接购买精力
    /// </summary>
    public void OnAddEnergy()
    {
        // The first fill, when energy_diamond is not yet recorded, costs nothing. It records the
        // flag in the pay JSON, rewrites the same diamond total, and sets energy to the maximum.
        if(!UserModel.isForeverRmbPay("energy_diamond")) 
        {
            JSONNode PayJson = JSONNode.Parse(UserModel.rmbPay);
            // A null parse result is replaced by an empty JSON object, so Add always has a node to
            // write into.
            if (PayJson == null) PayJson = JSONNode.Parse("{}");
            PayJson.Add("energy_diamond","1");
            SqliteManager.Instance.UpdateRmbPayInfo(PayJson.ToString());
            SqliteManager.Instance.UpdateUserRmb(UserModel.rmb, 14, string.Empty);
            SqliteManager.Instance.UpdateUserEnergy(UserModel.getMaxEnergy(),3);

            // Filling also marks the daily sale as used, so later fills that day cost full price.
            if (!UserModel.isEverydaySale("energy_diamond"))
            {
                JSONNode everydayJson = JSONNode.Parse(UserModel.firstSale);
                if (everydayJson == null) everydayJson = JSONNode.Parse("{}");
                everydayJson.Add("energy_diamond", "1");
                SqliteManager.Instance.UpdateUserEverydaySale(everydayJson.ToString());
            }
            flashSprite.SetActive(true);
            TweenPosition tid = TweenPosition.Begin(flashSprite, 0.3f, new Vector3(-210f, 210f, 0f));
            EventDelegate.Add(tid.onFinished, delegate ()
            {
                flashSprite.SetActive(false);
            });
        }
        else 
        {
            // Energy above the maximum counts as the maximum, so the price is never negative. For
            // example, energy 59 with maximum 30 gives cost 0, and the fill below is skipped
            // because energy is not under the maximum.
            int costEnergy = (int)(UserModel.energy > UserModel.getMaxEnergy() ? UserModel.getMaxEnergy() : UserModel.energy);
            // Same formula as the label in updateEnergy: missing points × 6, times 0.5 while the
            // daily sale is unused.
            int energy = System.Convert.ToInt32((UserModel.getMaxEnergy() - costEnergy) * ENERGY_PRICE * (!UserModel.isEverydaySale("energy_diamond") ? .5 : 1));
            // With too few diamonds, tip panel 4 is shown and nothing changes.
            if( energy <= UserModel.rmb) 
            {
                if(UserModel.energy < UserModel.getMaxEnergy()) 
                {
                    // Energy is set before diamonds are deducted, and the deduction uses the price
                    // computed above rather than a new one.
                    SqliteManager.Instance.UpdateUserEnergy(UserModel.getMaxEnergy(),3);
                    SqliteManager.Instance.UpdateUserRmb(UserModel.rmb - energy, 14, string.Empty);
                    if (!UserModel.isEverydaySale("energy_diamond"))
                    {
                        JSONNode everydayJson = JSONNode.Parse(UserModel.firstSale);
                        if (everydayJson == null) everydayJson = JSONNode.Parse("{}");
                        everydayJson.Add("energy_diamond", "1");
                        SqliteManager.Instance.UpdateUserEverydaySale(everydayJson.ToString());
                    }
                    flashSprite.SetActive(true);
                    TweenPosition tid = TweenPosition.Begin(flashSprite, 0.3f, new Vector3(-210f, 210f, 0f));
                    EventDelegate.Add(tid.onFinished, delegate ()
                    {
                        flashSprite.SetActive(false);
                    });

                }
            }
            else 
            {
                PopManager.showtipsbig(gameObject.transform,4);        
            }
        }
    }

    /// <summary>
    /// 点击继续游戏按钮
    /// </summary>
    public void OnKeepPlay()
    {
        // Destroy takes effect at the end of the frame, so GetComponent on the next line still
        // reads this object's AppParams.
        Destroy(gameObject);
        bool isFreeEnergy = (bool)GetComponent<AppParams>().param;
        if (isFreeEnergy) {
            CacheGUI.inst.OpenLevel ("start");
        }
    }

    /// <summary>
    /// 赠送体力瓶
    /// </summary>
    public void OnFriendGiveEnergy()
    {
        // 播放按钮音效
        MusicManager.instObj.PlaySound("sound/button", true);

        // Closes this panel and asks, through an OPEN_PANEL event, for the panel at path
        // "requestEnergy" to be opened.
        Destroy(gameObject);
        OpenPanelEvent eb = new OpenPanelEvent();
        eb.eventName = ModuleEvent.OPEN_PANEL;
        eb.path = "requestEnergy";
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eb);
    }

    /// <summary>
    /// 获取好友赠送体力
    /// </summary>
    public static void GetFriendEnergy()
    {
        List<Friend> friends = FriendManager.GetFriends();
        bool someAlreadyRequested = false;
        foreach(Friend friend in friends)
        {
            // 对方没有赠送
            if(friend.requestGift == 0) {
                FriendManager.FriendSendEnergy(friend.roleID);
            } else {
                someAlreadyRequested = true;
            }
        }
        if(someAlreadyRequested)
        {   
            PopManager.showNotice("部分好友今天已请求过体力瓶了");
        }
    }

    /// <summary>
    /// 点击购买大精力瓶
    /// </summary>
    public void OnBuyBigEnergy()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        updateBuyPanel(IS_TYPE_PBB);
    }

    /// <summary>
    /// Fills the buy subpanel for a shop item and plays its open tween. The count is set to 0 and
    /// then stepped by onChangBuy(1), so the count starts at 1 and the buttons and price are
    /// refreshed by the same clamping logic. selectBuyItem must be assigned first because
    /// onChangBuy reads it.
    /// </summary>
    void updateBuyPanel(int itemID)
    {
        selectBuyItem = ShopItemDataManager.GetShopTypeNormalData(itemID);

        buyItemCount = 0;
        onChangBuy(1);
        buyPanel.SetActive(true);
        buyPanel.GetComponent<UITweener>().enabled = true;
        buyPanel.GetComponent<UITweener>().ResetToBeginning();
        buyPanel.GetComponent<UITweener>().PlayForward();

        itemName.GetComponent<UILabel>().text = selectBuyItem.name + "（ " + selectBuyItem.num + "）" ;
        itemIcon.GetComponent<UISprite>().spriteName = selectBuyItem.icon;
        // A stopbuycount of 0 means no purchase limit, so the limit label is left empty.
        itemLimit.GetComponent<UILabel>().text = selectBuyItem.stopbuycount == 0 ? "" : "限购 " + selectBuyItem.stopbuycount + "个";
        itemSale.GetComponent<UILabel>().text = selectBuyItem.price + "";
        // The original-price panel is shown only when a discount applies, meaning any discount
        // value other than 1.
        pricePanel.gameObject.SetActive(selectBuyItem.discount != 1);
    }
    /// <summary>
    /// 点击减按钮
    /// </summary>
    public void OnSubClick()
    {   
        MusicManager.instObj.PlaySound("sound/button", true);

        onChangBuy(0);
    }

    /// <summary>
    /// 点击加按钮
    /// </summary>
    public void OnAddClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        onChangBuy(1);
    }

    /// <summary>
    /// 点击购买按钮
    /// </summary>
    public void OnBuyItemClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        // The purchase uses the count held in buyItemCount, which onChangBuy has already clamped.
        ItemManager.BuyItem(transform, selectBuyItem.id, buyItemCount);
        buyPanel.SetActive(false);
    }

    /// <summary>
    /// 改变购买数量
    /// </summary>
    /// <param name="type">Type.</param>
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
        subButton.GetComponent<UIButton>().isEnabled = buyItemCount > 1;
        addButton.GetComponent<UIButton>().isEnabled = selectBuyItem.stopbuycount == 0 ? true : buyItemCount < selectBuyItem.stopbuycount;
        itemCount.GetComponent<UILabel>().text = buyItemCount + "";
        // The total is price × discount × count; for example, price 10, discount 1 and count 3
        // shows 30.
        itemPrice.GetComponent<UILabel>().text = selectBuyItem.price * selectBuyItem.discount * buyItemCount + "";
    }

    /// <summary>
    /// 点击关闭按钮
    /// </summary>
    public void OnCloseClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);

        Destroy(gameObject);

        // Closing from a battle scene whose game controller is no longer active returns to the
        // main scene instead of leaving the player in the battle.
        if(Application.loadedLevelName == "battle"  &&  GameController.instObj != null && !GameController.instObj.isActive) {
            ResourceManager.inst.LoadLevel("main");
        }
    }

    void Update()
    {      
        // Ticks the countdown once per accumulated second until it reaches 0. Because second is
        // reset to 0, any fraction over one second is dropped. updateEnergy sets a fresh countdown
        // on later events.
        if(replayEnergyTime > 0) {
            second += Time.deltaTime;
            if(second >= 1) {
                second = 0;
                replayEnergyTime -= 1;
                if (UserModel.energy<UserModel.getMaxEnergy())
                {
                    description.GetComponent<UILabel>().text = DateTimeUtil.GetTimeString(replayEnergyTime, 3) + "后恢复至" + UserModel.getMaxEnergy() + "点精力";
                }
                //是否是免费体力
                bool isFreeEnergy = (bool)GetComponent<AppParams>().param;
                int maxEnergy = isFreeEnergy?5:(int)UserModel.getMaxEnergy();
                // Same keep-play threshold as updateEnergy, rechecked each tick so the buttons
                // switch as energy changes. The sale and pay panels are not touched here.
                if((int)UserModel.energy >= maxEnergy)
                {
                    
                    keepPlay.SetActive(true);
                    addEnergy.SetActive(false);
                }
                else
                {
                    
                    keepPlay.SetActive(false);
                    addEnergy.SetActive(true);
                }
            }
        }

    }
}
