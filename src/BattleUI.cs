/*
 * Runs the in-battle HUD: goal balloons, the score bar with star thresholds, the step or time
 * counter, the boss health bar, item slots and a buy panel. Start sizes the per-slot arrays from
 * _UseItemPanels and mStarPoint from _ScoreStar, builds the goal display from MainController's
 * goal data and subscribes to OPEN_PANEL and ITEM_CHANGE, which OnDestroy removes. SetItem, Update
 * and the score setters use those arrays, so Start must run before them. Update highlights the
 * slot whose item ID matches GameController's current item. Clicking a slot either selects its
 * item through GameController.onUseItem or, when none is owned, freezes the game and starts a
 * payment whose PAY_RESULT handler adds the item and unfreezes.
 */
using System.Collections.Generic;
using UnityEngine;
using System;

public class BattleUI : MonoBehaviour
{
    /// <summary>
    /// Set in Start and cleared in OnDestroy, so it is null before this component starts and after
    /// it is destroyed.
    /// </summary>
    public static BattleUI instObj;

    /// <summary>
    /// Reset to true on every Start and set to false by NextGame.
    /// </summary>
    public static bool showNextGuide = true;

    /// <summary>
    /// These values are compared with goal types in updateGoal, next to the GOALTYPE values, to
    /// pick the sprites role40 and role30.
    /// </summary>
    private const int TYPE_KETCHUP = 16;
    private const int TYPE_LADYBUG = 52;

    void Start()
    {
        showNextGuide = true;
        BattleUI.instObj = this;

        // These three arrays share their indices with _UseItemPanels. Slots that SetItem never
        // fills keep ID 0, a null hover and a null item object, and the null checks in Update and
        // updateUseItem skip them.
        this._UseItemID = new int[this._UseItemPanels.Length];
        this._ItemHovers = new Transform[this._UseItemPanels.Length];

        this._UseItems = new GameObject[this._UseItemPanels.Length];

        // Holds one score fraction per star, filled by SetScoreStarPosition. SetScorePrograss
        // overwrites an entry with -1 once that star has been awarded.
        this.mStarPoint = new float[this._ScoreStar.Length];
        for (int i = 0; i < this._UseItemPanels.Length; i++)
        {
            // Panels stay hidden until SetItem activates a slot.
            this._UseItemPanels[i].gameObject.SetActive(false);
        }

        this.InitBattleSceneGoal();

        this.battle = BattleManager.GetBattleByLevel(MainController.SceneID);

        GameObject backButton = this.buyPanel.transform.FindChild("back").gameObject;
        // Closes the buy panel and undoes the Freeze that updateBuyPanel applied.
        UIEventListener.Get(backButton).onClick = delegate(GameObject button)
        {
            GameController.instObj.UnFreeze();
            this.buyPanel.SetActive(false);
        };

        // Keeps the panel from animating until updateBuyPanel resets the tween and plays it
        // forward.
        this.buyPanel.GetComponent<UITweener>().enabled = false;

        this.stagelabel.GetComponent<UILabel>().text = "第" + MainController.SceneID + "关";

        // Both listeners are removed in OnDestroy with the same method groups.
        EventDispatcher.Instance().addEventListener(ModuleEvent.OPEN_PANEL, this.OnOpenPanel);
        EventDispatcher.Instance().addEventListener(ModuleEvent.ITEM_CHANGE, this.itemChange);

        // isMain is a static flag set elsewhere. It is cleared right after this check, so only the
        // first Start after it is set spawns the full loading prefab under the grandparent.
        if (BattleUI.isMain)
        {
            ResourceManager.inst.InstantiatePrefab("gui/fullloading", base.gameObject.transform.parent.parent);
        }
        BattleUI.isMain = false;
    }

    void OnDestroy()
    {
        BattleUI.instObj = null;
        EventDispatcher.Instance().removeEventListener(ModuleEvent.OPEN_PANEL, this.OnOpenPanel);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.ITEM_CHANGE, this.itemChange);
    }

    void Update()
    {
        if (GameController.instObj == null)
        {
            return;
        }

        // Polled every frame. Only a hover whose slot ID equals the current item ID is shown. The
        // activeSelf checks keep SetActive from being called on every frame when nothing has
        // changed.
        int itemID = GameController.instObj.GetItemID();
        for (int i = 0; i < this._ItemHovers.Length; i++)
        {
            if (itemID == this._UseItemID[i])
            {
                if (this._ItemHovers[i] != null && !this._ItemHovers[i].gameObject.activeSelf)
                {
                    this._ItemHovers[i].gameObject.SetActive(true);
                }
            }
            else
            {
                if (this._ItemHovers[i] != null && this._ItemHovers[i].gameObject.activeSelf)
                {
                    this._ItemHovers[i].gameObject.SetActive(false);
                }
            }
        }
    }

    public void ShowBattleCat(string path)
    {
    }

    public void SetBossCurrentBlood(int value)
    {
        // The bar fill is a float ratio of value to maxBossBlood. For example, 30 out of 120 gives
        // 0.25. maxBossBlood stays at 100 until SetBossMaxBlood is called, so that call should
        // come first.
        this.bossTxt.GetComponent<UILabel>().text = value + string.Empty;
        this.bossmodle.GetComponent<BloodBar>().SetValue((float)value / this.maxBossBlood);
    }

    public void SetBossMaxBlood(int value)
    {
        // Updates only the text; the bar keeps its fill until SetBossCurrentBlood runs.
        this.maxBossBlood = value;
        this.bossTxt.GetComponent<UILabel>().text = this.maxBossBlood + string.Empty;
    }

    public void SetCurrentGoal(int index)
    {
        // currentGoalIndex is 1-based. The "balloon7" animation plays only when the index actually
        // changes, on balloon index - 1.
        int oldindex = this.currentGoalIndex;
        this.currentGoalIndex = index;
        if (oldindex != this.currentGoalIndex)
        {
            this._SceneGoal[this.currentGoalIndex - 1].GetComponent<Animator>().Play("balloon7");
        }
    }

    public GOAL GetCurrentGoal()
    {
        GOAL goal = null;
        // Returns null when the 1-based index is past the end of the list. For example, with 3
        // goals, index 4 gives null.
        if (this.currentGoalIndex <= MainController.goalList.Count)
        {
            goal = MainController.goalList[this.currentGoalIndex - 1];
        }
        return goal;
    }

    public void SetScoreStarPosition(int iStar, float value)
    {
        // iStar is 1-based and values above the star count are ignored. value is a fraction of the
        // bar. For example, 0.6 with a _ScoreLength of 400 puts the star at x = 240.
        if (iStar > this._ScoreStar.Length) return;

        this.mStarPoint[iStar - 1] = value;
        GameObject goStar = this._ScoreStar[iStar - 1];
        goStar.transform.localPosition = new Vector3(value * this._ScoreLength, 0, 0);
    }

    public void SetScorePrograss(float value)
    {
        // A star whose threshold the score has reached plays "getstar" once and is then marked -1,
        // so later calls skip it.
        for (int i = 0; i < this.mStarPoint.Length; i++)
        {
            if (this.mStarPoint[i] == -1) continue;
            if (value >= this.mStarPoint[i])
            {
                GameObject goStar = this._ScoreStar[i];
                goStar.transform.GetChild(0).GetComponent<Animator>().Play("getstar");
                this.mStarPoint[i] = -1;
            }
        }

        // The marker is centred on the bar. Value 0 lands at -_ScoreLength/2 and value 1 at
        // +_ScoreLength/2. SpringPosition eases it there instead of jumping.
        Vector3 pos = new Vector3(this._ScoreLength * (value - 0.5f), 0, 0);
        SpringPosition.Begin(this._ScoreStep, pos, 10);
    }

    public void SetScore(int value)
    {
        UILabel label = this._ScoreText.GetComponent<UILabel>();
        label.text = string.Format("{0}", value);
    }

    public void SetBattleSceneID(int value)
    {
        // For example, value 12 produces the string "level 12".
        UM.StartLevel("level " + value);
    }

    public void SetBattleSceneCounter(int value)
    {
        UILabel lable = this._SceneCounter.GetComponent<UILabel>();
        lable.text = string.Format("{0}", value);
    }

    private void InitBattleSceneGoal()
    {
        GOALTYPE type = MainController.goalType;
        int count = MainController.goalTypeCount;
        // Time goals hide the boss bar and every balloon and show only the counter. goalList is
        // not assigned on this path.
        if (type == GOALTYPE.G_TYPE_TIME)
        {
            this.bossmodle.SetActive(false);
            this.SetBattleSceneCounter(count);
            for (int i = 0; i < this._SceneGoal.Length; i++)
            {
                this._SceneGoal[i].SetActive(false);
            }
        }
        else
        {
            this.SetBattleSceneCounter(count);

            // Stores a reference to MainController's list object, not a copy, so changes made by
            // UpdateGoalType also appear in MainController.goalList.
            this.goalList = MainController.goalList;

            this.updateGoal();

            // The grid is enabled just long enough for Reposition to lay out the balloons that
            // updateGoal left active, then switched off again.
            this.GoalGrid.GetComponent<UIGrid>().enabled = true;
            this.GoalGrid.GetComponent<UIGrid>().Reposition();
            this.GoalGrid.GetComponent<UIGrid>().enabled = false;

            if (type == GOALTYPE.G_TYPE_BOSS)
            {
                this.bossmodle.SetActive(true);
                this._SceneBoss.SetActive(true);

                int bossIndex = WorldMapDataManager.GetData(WorldMapDataManager.GetWorldMapByLevel(GameController.SceneID)).bossIndex;
                // Zero-pads the index to two digits: 3 gives "boss03" and 12 gives "boss12".
                this._SceneBossHead.GetComponent<UISprite>().spriteName = "boss" + (bossIndex < 10 ? "0" : string.Empty) + bossIndex;
                // The boss prefab is created once. bossText is indexed by bossIndex - 1, so index
                // 2 picks "bossji".
                if (this.boss == null)
                {
                    this.boss = ResourceManager.inst.InstantiatePrefab("gui/" + this.bossText[WorldMapDataManager.GetData((int)UserModel.currentWorldMap).bossIndex - 1], this._SceneBoss.transform);
                    this.boss.transform.localPosition = new Vector3(-62f, 62f, 0);
                }
            }
            else
            {
                this.bossmodle.SetActive(false);
                this._SceneBoss.SetActive(false);

                // Without a boss, the goal grid moves to a fixed position in place of the boss
                // area.
                GoalGrid.transform.localPosition = new Vector3(92, 98, 0);
            }
            if (type == GOALTYPE.G_TYPE_STEP)
            {
                // In step mode, every balloon after the first, up to the smaller of the goal count
                // and the balloon count, switches to "balloon6". The first keeps the animation
                // updateGoal gave it.
                for (int i = 1; i < this.goalList.Count; i++)
                {
                    if (i >= this._SceneGoal.Length)
                    {
                        break;
                    }
                    this._SceneGoal[i].GetComponent<Animator>().Play("balloon6");
                }
            }
        }
    }

    /// <summary>
    /// Prefab names under "gui/", indexed by the world map's bossIndex - 1.
    /// </summary>
    private List<string> bossText = new List<string> {"bosszhu", "bossji", "bosstuzi", "bossyang", "bosshouzi"};
    /// <summary>
    /// Outside time mode this is the same list object as MainController.goalList.
    /// </summary>
    private List<GOAL> goalList;
    public void UpdateGoalType(int index, int type, int role, int count)
    {
        // An index inside the list either removes that goal (type 0), which shifts later goals
        // down, or replaces it. Any index at or past Count appends to the end. For example, with
        // Count 2, index 5 becomes element 2. All balloons are then redrawn.
        if (index < goalList.Count)
        {
            if (type == 0)
            {
                goalList.Remove(goalList[index]);
            }
            else
            {
                goalList[index] = new GOAL(type, role, count);
            }
        }
        else
        {
            goalList.Add(new GOAL(type, role, count));
        }

        this.updateGoal();
    }

    private void updateGoal()
    {
        // index only cycles through 0, 1 and 2, so the animations run balloon1, balloon2,
        // balloon3, balloon1 and so on; (index + 1) % 4 never reaches 0. Balloons past the goal
        // count are hidden. Goal types not matched below keep whatever sprite the balloon already
        // had.
        int index = 0;
        for (int i = 0; i < this._SceneGoal.Length; i++)
        {
            if (i < goalList.Count)
            {
                this._SceneGoal[i].SetActive(true);
                if (goalList[i].type == (int)GOALTYPE.G_TYPE_ROLE)
                {
                    // Role numbers are 0-based, so role 2 shows sprite "role03".
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role0" + (goalList[i].role + 1);
                }
                else if (goalList[i].type == (int)GOALTYPE.G_TYPE_CHOCOLATE)
                {
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role09";
                }
                else if (goalList[i].type == (int)GOALTYPE.G_TYPE_ICE)
                {
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role08";
                }
                else if (goalList[i].type == (int)GOALTYPE.G_TYPE_BISCUIT)
                {
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role07";
                }
                else if (goalList[i].type == TYPE_KETCHUP)
                {
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role40";
                }
                else if (goalList[i].type == TYPE_LADYBUG)
                {
                    this._SceneGoal[i].transform.Find("ballooonbg/goal").GetComponent<UISprite>().spriteName = "role30";
                }
                // goalNum mirrors the remaining count for each balloon and is also updated by
                // SetBattleSceneGoal.
                this.goalNum[i] = goalList[i].count;
                this._SceneGoal[i].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = goalList[i].count.ToString();
                string animation = string.Format("balloon{0}", (index + 1) % 4);
                _SceneGoal[i].GetComponent<Animator>().Play(animation);
                index = index + 1 >= 3 ? 0 : index + 1;
            }
            else
            {
                this._SceneGoal[i].SetActive(false);
            }
        }
    }

    public void SetBattleSceneGoal(int index, int value)
    {
        // index is 1-based, and indices past the balloon count are ignored. Reaching 0 shows "0"
        // and plays the completion animation: "balloon5" in step mode, "balloon4" otherwise.
        if (index - 1 < this._SceneGoal.Length)
        {
            this.goalNum[index - 1] = value;
            if (value == 0)
            {
                this._SceneGoal[index - 1].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = "0";
                Animator animator = this._SceneGoal[index - 1].GetComponent<Animator>();
                if (MainController.goalType == GOALTYPE.G_TYPE_STEP)
                {
                    animator.Play("balloon5");
                }
                else
                {
                    animator.Play("balloon4");
                }

            }
            else
            {
                this._SceneGoal[index - 1].transform.Find("ballooonbg/num").GetComponent<UILabel>().text = value.ToString();
            }
        }
    }

    private void itemChange(EventBase eb)
    {
        // Refreshes the count badge of every slot whenever the item inventory changes.
        for (int i = 0; i < this._UseItemID.Length; i++)
        {
            this.updateUseItem(this._UseItemID[i]);
        }
    }

    private void updateUseItem(int itemID)
    {
        GameObject useitem = null;
        // Uses the first slot holding this ID and sums the counts of every stack of the item.
        for (int i = 0; i < this._UseItemID.Length; i++)
        {
            if (this._UseItemID[i] == itemID)
            {
                useitem = this._UseItems[i];
                break;
            }
        }

        if (useitem != null)
        {
            int ownedCount = 0;
            List<Item> items = ItemManager.GetItemsByItemID(itemID);
            foreach (Item item in items)
            {
                ownedCount += item.count;
            }

            // An empty stock switches to the empty background and blanks the number. Otherwise the
            // number is capped for display, so 150 owned shows "99".
            if (ownedCount == 0)
            {
                useitem.transform.FindChild("back").GetComponent<UISprite>().spriteName = "itemnum0_bg";
                useitem.transform.FindChild("num").GetComponent<UILabel>().text = string.Empty;
            }
            else
            {
                useitem.transform.FindChild("back").GetComponent<UISprite>().spriteName = "itemnum1_bg";
                if (ownedCount <= 99)
                {
                    useitem.transform.FindChild("num").GetComponent<UILabel>().text = ownedCount + string.Empty;
                }
                else
                {
                    useitem.transform.FindChild("num").GetComponent<UILabel>().text = 99 + string.Empty;
                }
            }
        }
    }

    public void SetItem(int idx, int itemid, string prefab)
    {
        // Looked up again on each click, because the guide object can appear or disappear after
        // SetItem runs.
        newGuide = GameObject.Find("gui/Newguide");
        // Slot indices past the panel count are ignored.
        if (idx >= this._UseItemPanels.Length)
        {
            return;
        }
        Transform item = this._UseItemPanels[idx];
        item.gameObject.SetActive(true);

        this.UseItemGrid.enabled = true;
        this._UseItemID[idx] = itemid;

        GameObject obj = ResourceManager.inst.InstantiatePrefab(prefab, item);
        this._UseItems[idx] = obj;

        // The "onhove" child becomes the highlight that Update toggles for this slot.
        Transform itemhover = obj.transform.FindChild("onhove");
        this._ItemHovers[idx] = itemhover;
        this.updateUseItem(itemid);

        // Clicks are ignored while there is no GameController, while it is inactive, or while it
        // is frozen, for example while the buy panel or a payment is open.
        UIEventListener.Get(obj.gameObject).onClick += delegate(GameObject o)
        {

            newGuide = GameObject.Find("gui/Newguide");
            if (GameController.instObj == null)
            {
                return;
            }

            if (!GameController.instObj.isActive)
            {
                return ;
            }

            if (GameController.instObj.freezed)
            {
                return;
            }

            MusicManager.instObj.PlaySound("sound/button", true);

            if (newGuide != null)
            {
                // On scenes 5, 7 and 18, with the guide showing, the click advances that scene's
                // guide step and lowers a fixed slot's panel (slot 1, 0 or 2) back to sortingOrder
                // 0 and depth 10. That slot is fixed per scene and does not depend on which slot
                // was clicked.
                if (MainController.SceneID == 5 && newGuide.activeSelf)
                {
                    Assets.Scripts.com.tortaren.app.guide.GuideController.ShowMapGuideStep(5, 2);
                    _UseItemPanels[1].GetChild(0).GetComponent<UIPanel>().sortingOrder = 0;
                    _UseItemPanels[1].GetChild(0).GetComponent<UIPanel>().depth = 10;
                }

                if (MainController.SceneID == 7 && newGuide.activeSelf)
                {
                    Assets.Scripts.com.tortaren.app.guide.GuideController.ShowMapGuideStep(7, 5);
                    _UseItemPanels[0].GetChild(0).GetComponent<UIPanel>().sortingOrder = 0;
                    _UseItemPanels[0].GetChild(0).GetComponent<UIPanel>().depth = 10;
                }

                if (MainController.SceneID == 18 && newGuide.activeSelf)
                {
                    Assets.Scripts.com.tortaren.app.guide.GuideController.ShowMapGuideStep(18, 3);
                    _UseItemPanels[2].GetChild(0).GetComponent<UIPanel>().sortingOrder = 0;
                    _UseItemPanels[2].GetChild(0).GetComponent<UIPanel>().depth = 10;
                }
            }

            int num = 0;

            List<Item> items = ItemManager.GetItemsByItemID(itemid);
            foreach (Item item1 in items)
            {
                num += (int)item1.count;
            }

            // With none owned, the click starts a purchase instead of selecting the item.
            if (num == 0)
            {
                this.PayItem(itemid);
            }
            else
            {
                int id = GameController.instObj.GetItemID();
                // Clicking the already selected item clears the selection, which works as a
                // toggle. Clicking another item clears any current selection before asking for the
                // new one through onUseItem.
                if (id == itemid)
                {
                    if (GameController.instObj.IsUseItem())
                    {
                        GameController.instObj.ClearUseItem();
                    }
                }
                else
                {
                    if (GameController.instObj.IsUseItem())
                    {
                        GameController.instObj.ClearUseItem();
                    }
                    GameController.onUseItem.Call(new object[] { itemid });
                }
            }

        };
    }

    private void PayItem(int itemid)
    {
        // The game stays frozen until OnPayResult runs. For an ID with no pay code, it is unfrozen
        // right away in the final branch.
        GameController.instObj.Freeze();
        // The listener is registered before the pay call, so a result dispatched during that call
        // is still caught.
        EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT, this.OnPayResult);
        if (itemid == (int)ItemDefine.SkillIds.USE_KNIFE_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_KNIFE), ItemDataManager.getData(itemid).description);
        }
        else if (itemid == (int)ItemDefine.SkillIds.EXTRA_BLUE_BUBBLE_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_BLUE), ItemDataManager.getData(itemid).description);
        }
        else if (itemid == (int)ItemDefine.SkillIds.EXPLODE_ONE_LINE_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_FRESH), ItemDataManager.getData(itemid).description);
        }
        else if (itemid == (int)ItemDefine.SkillIds.HIGH_SCORE_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_STEP), ItemDataManager.getData(itemid).description);
        }
        else if (itemid == (int)ItemDefine.SkillIds.GOLD_BUBBLE_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_GOLD), ItemDataManager.getData(itemid).description);
        }
        else if (itemid == (int)ItemDefine.SkillIds.ROLE_SWAP_ID)
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_SWAP), ItemDataManager.getData(itemid).description);
        }
        else
        {
            GameController.instObj.UnFreeze();
        }
    }

    private void OnPayResult(EventBase e)
    {
        // Removes itself first, so each purchase is handled by exactly one callback.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT, this.OnPayResult);
        PayResult result = (PayResult)e.eventValue;
        if (result.type == PayResult.PAY_SUCCESS)
        {
            // Maps the pay code back to an item ID and adds one item. result.id must be an
            // unsigned decimal number, because ulong.Parse throws otherwise.
            int id = PayTable.inst.lookupType(result.id);
            Console.print("短代购买道具成功：" + id);
            ItemManager.addItem((int)id, (int)1, (int)ItemDefine.ItemSource.BUY_SYSTEM, (ulong)ulong.Parse(result.id));
        }
        // Unfreezes after both success and failure.
        GameController.instObj.UnFreeze();
    }

    public void RestartGame()
    {
        // Reloads the "main" scene.
        ResourceManager.inst.LoadLevel("main");
    }

    public void NextGame()
    {
        // Repeated calls reuse the cached pause panel instead of creating another one.
        BattleUI.showNextGuide = false;
        if (this.battle_pause == null)
        {
            this.battle_pause = ResourceManager.inst.InstantiatePrefab("gui/battle_pause", base.transform.parent.parent);
        }
    }

    public void OnBuyItemClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        // Depends on updateBuyPanel having set selectBuyItem and buyItemCount.
        ItemManager.BuyItem(base.transform.parent, this.selectBuyItem.id, this.buyItemCount);
        GameController.instObj.UnFreeze();
        this.buyPanel.SetActive(false);
    }

    private void updateBuyPanel(int itemID)
    {
        this.selectBuyItem = ShopItemDataManager.GetShopTypeNormalData(itemID);
        // Starting from 0 and stepping once sets the count to 1 and also refreshes the buttons and
        // the total price.
        this.buyItemCount = 0;
        this.onChangBuy(1);

        GameController.instObj.Freeze();
        this.buyPanel.SetActive(true);
        this.buyPanel.GetComponent<UITweener>().enabled = true;
        this.buyPanel.GetComponent<UITweener>().ResetToBeginning();
        this.buyPanel.GetComponent<UITweener>().PlayForward();

        this.itemName.GetComponent<UILabel>().text = this.selectBuyItem.name + "（ " + this.selectBuyItem.num + "）";
        this.itemIcon.GetComponent<UISprite>().spriteName = this.selectBuyItem.icon;
        // A stopbuycount of 0 means no limit, and the limit label is left blank.
        this.itemLimit.GetComponent<UILabel>().text = (this.selectBuyItem.stopbuycount == 0) ? string.Empty : "限购 " + this.selectBuyItem.stopbuycount + "个";
        this.itemSale.GetComponent<UILabel>().text = this.selectBuyItem.price + string.Empty;
        // The original-price panel shows only when the discount is not exactly 1.
        this.pricePanel.gameObject.SetActive(this.selectBuyItem.discount != 1f);
    }

    private void onChangBuy(int type)
    {
        if (type == 0)
        {
            this.buyItemCount--;
        }
        else
        {
            this.buyItemCount++;
        }

        // The count is clamped to at least 1 and, when a limit exists, to at most stopbuycount.
        // For example, with a limit of 3, adding at 3 gives 4, which is clamped back to 3.
        if (this.buyItemCount < 1)
        {
            this.buyItemCount = 1;
        }

        if (this.selectBuyItem.stopbuycount > 0 && this.buyItemCount > this.selectBuyItem.stopbuycount)
        {
            this.buyItemCount = this.selectBuyItem.stopbuycount;
        }

        // Minus is disabled at 1, and plus is disabled at the limit.
        this.subButton.GetComponent<UIButton>().isEnabled = this.buyItemCount > 1;
        this.addButton.GetComponent<UIButton>().isEnabled = (this.selectBuyItem.stopbuycount == 0) ? true : this.buyItemCount < this.selectBuyItem.stopbuycount;

        this.itemCount.GetComponent<UILabel>().text = this.buyItemCount + string.Empty;
        // Total is price × discount × count. For example, 10 × 0.8 × 3 shows 24.
        this.itemPrice.GetComponent<UILabel>().text = (this.selectBuyItem.price * this.selectBuyItem.discount * this.buyItemCount) + string.Empty;
    }

    public void OnSubClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        this.onChangBuy(0);
    }

    public void OnAddClick()
    {
        MusicManager.instObj.PlaySound("sound/button", true);
        this.onChangBuy(1);
    }

    private void OnOpenPanel(EventBase eb)
    {
        // Other event types are ignored. The panel path is resolved under "gui/", parented to the
        // grandparent, and receives the event's param.
        if (eb is OpenPanelEvent)
        {
            OpenPanelEvent eo = eb as OpenPanelEvent;
            ResourceManager.inst.InstantiatePrefab("gui/" + eo.path, base.transform.parent.parent, eo.param);
        }
    }

    public void SetBossAnimation(string animation)
    {
        // The state name is not zero-padded, unlike the head sprite: bossIndex 2 with "hit" plays
        // "boss2hit". This needs boss to have been created in boss mode.
        this.boss.GetComponent<Animator>().Play("boss" + WorldMapDataManager.GetData((int)UserModel.currentWorldMap).bossIndex + animation);
    }

    /// <summary>
    /// Remaining counts for up to four balloons.
    /// </summary>
    public int[] goalNum = new int[4];
    /// <summary>
    /// 1-based index of the active goal.
    /// </summary>
    public int currentGoalIndex = 1;

    /// <summary>
    /// Length of the score bar in local units; the star and marker positions scale by it.
    /// </summary>
    public int _ScoreLength;
    public GameObject GoalGrid;
    public GameObject[] _SceneGoal;
    public GameObject[] _ScoreStar;
    private float[] mStarPoint;
    public GameObject _ScoreStep;
    public GameObject _ScoreText;
    public GameObject _SceneCounter;
    public GameObject _SceneBoss;
    public GameObject _SceneBossHead;

    public GameObject bossmodle;
    private int maxBossBlood = 100;
    public GameObject boss;
    public GameObject bossTxt;

    public GameObject stagelabel;
    public GameObject buyPanel;
    public GameObject itemName;
    public GameObject itemIcon;
    public GameObject subButton;
    public GameObject addButton;
    public GameObject itemCount;
    public GameObject itemLimit;
    public GameObject pricePanel;
    public GameObject itemSale;
    public GameObject itemPrice;
    public UIGrid UseItemGrid;
    public Transform[] _UseItemPanels;
    private Transform[] _ItemHovers;
    private int[] _UseItemID;
    private GameObject[] _UseItems;
    private Battle battle;
    public static bool isMain;
    private GameObject newGuide;
    private int buyItemCount;
    private ShopItemData selectBuyItem;
    private GameObject battle_pause;
}
