/*
 * Drives the pre-battle panel for the level in MainController.SceneID: level number, goal title
 * and icons, three optional paid helper items, a friend score ranking and the start button.
 * OnEnable freezes a running GameController and rebuilds the panel through updateMap only when the
 * level differs from the last showing, so picks survive reopening the same level; OnDisable
 * unfreezes it. Each item click toggles mSelectItem and changes allPrice, the pending cost.
 * StartClick checks that cost against the player's money and needs at least 5 energy before
 * loading the battle. On some levels played for the first time one item is free and guide steps
 * are shown.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using Assets.Scripts.com.tortaren.app.guide;
using System;
using System.Collections.Generic;
using UnityEngine;

public class StartBattleController : MonoBehaviour
{
    /// <summary>
    /// Set in Start and OnEnable and cleared in OnDisable.
    /// </summary>
    public static StartBattleController instObj = null;
    /// <summary>
    /// Pick flags for the three item slots; being static they outlive the panel, and Clear resets
    /// them when the level changes.
    /// </summary>
    public static bool[] mSelectItem = new bool[3];
    /// <summary>
    /// Goal piece types from MainController.goalList, each mapped to a goal sprite in updateMap;
    /// TYPE_MEAT and TYPE_WOOD also serve as level ids in the free-item checks.
    /// </summary>
    public const int TYPE_ICE = 61;
    public const int TYPE_WOOD = 13;
    public const int TYPE_NORMAL = 1;
    public const int TYPE_MEAT = 11;
    public const int TYPE_KETCHUP = 16;
    public const int TYPE_LADYBUG = 52;
    public GameObject battleGoal;
    public GameObject mask;
    /// <summary>
    /// Animation of each slot's item prefab, indexed like _UseItems; picking one slot re-enables or
    /// disables the others by what the player can still afford.
    /// </summary>
    private UIPlayAnimation[] useAnimations = new UIPlayAnimation[3];
    public GameObject buttonStart;
    public GameObject buttonClose;
    public GameObject labelLevel;
    public GameObject labelTitle;
    public GameObject labelTime;
    public GameObject spriteFlash;
    public GameObject objectGoal;
    public GameObject pricePanel;
    public GameObject labelPrice;
    public GameObject catHead;
    public GameObject[] bossHead;
    public GameObject[] rmbIcons;
    public GameObject[] rmbNums;
    public GameObject[] itemLocks;
    /// <summary>
    /// Sum of the prices of picked items; checked against UserModel.money before each pick and
    /// again at start.
    /// </summary>
    private int allPrice;
    public Transform[] _UseItems;
    public GameObject nameLabel;
    public GameObject headIcon;
    public GameObject rankLabel;
    public GameObject scoreLabel;
    public GameObject levelIcon;
    public GameObject rankGrid;
    public TweenPosition _TweenPosition;
    public UIAtlas atlas;
    /// <summary>
    /// Level id at the previous OnEnable; -1 forces a rebuild on the first showing.
    /// </summary>
    private int lastMap = -1;
    void Start()
    {
        instObj = this;
        UIEventListener.Get(buttonStart).onClick = StartClick;
        UIEventListener.Get(buttonClose).onClick = CloseClick;

    }

    private void OnEnable()
    {
        instObj = this;
		if(GameController.instObj != null)
		{
			GameController.instObj.Freeze();
		}
        if (lastMap != MainController.SceneID)
        {
            // The picks and their cost belong to the previous level, so they are dropped before
            // the rebuild.
            Clear();
            updateMap();
            allPrice = 0;
            showAllPrice();
        }
        lastMap = MainController.SceneID;

        string type = "";
        // An AppParams value of "start" makes the panel press start by itself half a second after
        // showing.
        if (gameObject.GetComponent<AppParams>().param != null)
        {
            type = (string)gameObject.GetComponent<AppParams>().param;
        }
        if (type == "start")
        {
            Invoke("DelayStartClick", 0.5f);
        }
        // The entry tween restarts from its beginning on every showing.
        _TweenPosition.ResetToBeginning();
        _TweenPosition.PlayForward();
        // Added on each OnEnable and removed in OnDisable, so at most one registration exists
        // while the panel is shown.
        EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_RANK_CHANGE , onFriendRankChange);
    }

    void DelayStartClick()
    {
        StartClick(null);
    }

    private void OnDisable()
    {
        // Clears the static instance whenever the panel is hidden, because the panel is recycled
        // rather than destroyed; OnEnable sets it again.
        instObj = null;
		if(GameController.instObj != null)
		{
			GameController.instObj.UnFreeze();
		}
        EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_RANK_CHANGE, onFriendRankChange);

    }

    void onFriendRankChange(EventBase eb)
    {
        updateFriendRank();
    }

    public static void Clear()
    {
        mSelectItem[0] = false;
        mSelectItem[1] = false;
        mSelectItem[2] = false;
    }

    //按钮出来的动画结束后调用
    private void onFinished()
    {
        mask.SetActive(true);
    }

    /// <summary>
    /// Rebuilds the panel for the current level: requests friend ranks, sets the level number and
    /// goal title, shows a boss head for boss goals and the cat head otherwise, draws one sprite
    /// per goal, and sets up the three item slots with prices, locks and click handlers.
    /// </summary>
    private void updateMap()
    {
        int mapID = MainController.SceneID;
        FriendRankManager.requestFriendRankList(mapID);
        UILabel label = labelLevel.GetComponent<UILabel>();
        label.text = mapID.ToString();
        labelTime.SetActive(false);
        spriteFlash.SetActive(false);

        // Destroy is deferred to the end of the frame, so the old goal sprites still count as
        // children while the new ones are added.
        for (int i = objectGoal.transform.childCount - 1; i >= 0; i--)
        {
            Destroy(objectGoal.transform.GetChild(i).gameObject);
        }
        UISprite sprite;
        string spriteName = string.Empty;

        label = labelTitle.GetComponent<UILabel>();
        GOALTYPE goalType = MainController.goalType;
        if (goalType == GOALTYPE.G_TYPE_TIME)
        {
            label.text = "限时达到得分";
            labelTime.SetActive(true);
            labelTime.GetComponent<UILabel>().text = MainController.oneStarScore.ToString();
        }
        else if (goalType == GOALTYPE.G_TYPE_ORDERS)
        {
            // A single ice goal (TYPE_ICE) gets its own clear-all-ice title.
            if (MainController.goalList.Count == 1 && MainController.goalList[0].type == TYPE_ICE)
            {
                label.text = "消除所有冰块";
            }
            else
            {
                label.text = "消除足够数量目标";
            }
        }
        else if (goalType == GOALTYPE.G_TYPE_STEP)
        {
            label.text = "分步消除目标";
        }
        else if (goalType == GOALTYPE.G_TYPE_BOSS)
        {
            label.text = "通过BOSS考验";
        }
        else if (goalType == GOALTYPE.G_TYPE_CONVEY)
        {
            label.text = "获得足够的冰棍";
        }

        catHead.SetActive(false);
        for (int i = 0; i < bossHead.Length; ++i)
        {
            bossHead[i].SetActive(false);
        }
        if (goalType == GOALTYPE.G_TYPE_BOSS)
        {
            // bossIndex is 1-based: 1 shows bossHead[0].
            bossHead[WorldMapDataManager.GetData((int)UserModel.currentWorldMap).bossIndex - 1].SetActive(true);
        }
        else
        {
            catHead.SetActive(true);
        }

        for (int i = 0; i < MainController.goalList.Count; i++)
        {
            switch (MainController.goalList[i].type)
            {
                case TYPE_ICE:
                    spriteName = "role09";
                    break;
                case TYPE_WOOD:
                    spriteName = "role07";
                    break;
                case TYPE_MEAT:
                    spriteName = "role08";
                    break;
                case TYPE_KETCHUP:
                    spriteName = "role40";
                    break;
                case TYPE_LADYBUG:
                    spriteName = "role30";
                    break;
                case TYPE_NORMAL:
                    // Normal pieces use role+1 padded to two digits: role 3 gives role04, role 9
                    // gives role10.
                    spriteName = "role" + (MainController.goalList[i].role < 9 ? "0" : string.Empty) + (MainController.goalList[i].role + 1);
                    break;
            }

            sprite = NGUITools.AddSprite(objectGoal, atlas, spriteName);
            sprite.depth = 10;
            sprite.transform.localScale = Vector3.one;
            sprite.transform.localPosition = new Vector3(i * (100) , 185, 0);
            sprite.MakePixelPerfect();
        }
        // Sprites sit 100 apart and the container shifts so their midpoint lands at x 47; 3 goals
        // at 0, 100 and 200 shift by -53.
        objectGoal.transform.localPosition = new Vector3(-50 * (MainController.goalList.Count - 1) + 47, 0, 0);
        allPrice = 0;
        for (int i = 0; i < 3; i++)
        {
            int idx = i;
            ItemData item = ItemDataManager.getData(MainController.mUsedItem[i]);

            string useItemIcon = item.icon;
            // A slot whose item has no icon is skipped and keeps its old children.
            if (useItemIcon == string.Empty || useItemIcon == null) continue;
            Transform useItem = _UseItems[i];
            // Gathers every child except itemlock first, then destroys them, so the lock object
            // survives the rebuild.
            List<GameObject> oldChildren = new List<GameObject>();
            for (int j = 0; j < useItem.childCount; j++)
            {
                if (useItem.GetChild(j).name != "itemlock")
                {
                    oldChildren.Add(useItem.GetChild(j).gameObject);
                }
            }
            for (int j = 0; j < oldChildren.Count; j++)
            {
                DestroyObject(oldChildren[j]);
            }

            GameObject itemctrl = ResourceManager.inst.InstantiatePrefab(useItemIcon, useItem);
            UIPlayAnimation playAnimation = itemctrl.GetComponent<UIPlayAnimation>();
            useAnimations[i] = playAnimation;
            // Unlocked slots show the price. Locked ones show the unlock level and lose the
            // prefab's BoxCollider so the item cannot be clicked. Their lock plays its animation
            // from 0.2 when tapped.
            if (UserModel.level >= MainController.mUsedUnlock[i])
            {
                rmbNums[i].GetComponent<UILabel>().text = item.price + string.Empty;
                itemLocks[i].SetActive(false);
            }
            else
            {
				rmbNums[i].GetComponent<UILabel>().text = MainController.mUsedUnlock[i] + "关解锁";
                BoxCollider boxCollider = itemctrl.GetComponent<BoxCollider>();
                itemLocks[i].SetActive(true);
                Destroy(boxCollider);
                UIEventListener.Get(itemLocks[i]).onClick += o =>
                {
                    itemLocks[idx].GetComponent<Animator>().Play("lock", 0, 0.2f);
                };
            }
            // star is the stored star count for this level, 0 with no battle record; 0 enables the
            // free first-play item.
            Battle battle = BattleManager.GetBattleByLevel(mapID);
            int star = battle == null ? 0 : (int)battle.star;
            // Enabled for the free first-play slot (slot 0 on level 9, slot 1 on level 11 or 13,
            // slot 2 on level 23, no stars yet), for a slot already picked, or when the player's
            // money covers the price.
            playAnimation.enabled = star == 0 &&  (idx == 0 && mapID == 9 || (idx == 1 && (mapID == TYPE_MEAT || mapID == TYPE_WOOD) || idx == 2 && mapID == 23)) || mSelectItem[i] || !(item.price > UserModel.money);
            UIEventListener.Get(itemctrl.gameObject).onClick += o =>
            {
                // The free first-play slot costs 0, so picking or unpicking it leaves allPrice
                // unchanged.
                int price = item.price;
                if (star == 0) {

                    if (idx == 0 && mapID == 9 || (idx == 1 && (mapID == TYPE_MEAT || mapID == TYPE_WOOD) || idx == 2 && mapID == 23))
                    {
                        price = 0;
                    }
                }

                MusicManager.instObj.PlaySound("sound/bubble");
                if (!mSelectItem[idx])
                {
                    // Refuses a pick that would push the total past the player's money and shows a
                    // tip; money 100, allPrice 80 and price 30 is refused.
                    if (allPrice + price > (int)UserModel.money)
                    {
                        PopManager.showtipsbig(gameObject.transform, 1);
                        return;
                    }
                    allPrice += price;
                    rmbNums[idx].GetComponent<UILabel>().text = "已选择";
                    playAnimation.playDirection = AnimationOrTween.Direction.Reverse;
                    for (int j = 0; j < 3; j++)
                    {
                        if (j != idx)
                        {
                            ItemData itemcan = ItemDataManager.getData(MainController.mUsedItem[j]);
                            // Picked slots stay animated; unpicked ones stay animated only if
                            // their price still fits beside allPrice.
                            useAnimations[j].enabled = mSelectItem[j] || !(allPrice + itemcan.price > (int)UserModel.money);
                        }
                    }
                }
                else
                {
                    // Subtracts the same price computed above, so the free slot subtracts 0.
                    allPrice -= price;
                    if (UserModel.level >= MainController.mUsedUnlock[idx])
                    {
                        rmbNums[idx].GetComponent<UILabel>().text = item.price + string.Empty;
                    }
                    else
                    {
						rmbNums[idx].GetComponent<UILabel>().text = MainController.mUsedUnlock[idx] + "关解锁";
                    }
                    playAnimation.playDirection = AnimationOrTween.Direction.Forward;
                    for (int j = 0; j < 3; j++)
                    {
                        if (j != idx)
                        {
                            ItemData itemcan = ItemDataManager.getData(MainController.mUsedItem[j]);
                            useAnimations[j].enabled = mSelectItem[j] || !(allPrice + itemcan.price > (int)UserModel.money);
                        }
                    }
                }
                // Uses the flag before it flips: the rmb icon hides on a pick and shows on an
                // unpick.
                rmbIcons[idx].SetActive(mSelectItem[idx]);
                mSelectItem[idx] = !mSelectItem[idx];


                // For the free first-play slot, guide step 2 points at the start button and the
                // handler returns before showAllPrice; allPrice did not change because the price
                // is 0.
                if (star == 0)
                {
                    if ((idx == 0 && mapID == 9) || ((idx == 1 && (mapID == TYPE_MEAT || mapID == TYPE_WOOD) || idx == 2 && mapID == 23)))
                    {
                        // A false flag after the flip means the slot was just unpicked, so it gets
                        // its free label back.
                        if (!mSelectItem[idx]) {
                            rmbNums[idx].GetComponent<UILabel>().text = "本次免费";
                        }
                        itemctrl.GetComponent<UIPanel>().depth = 11;
                        UIPanel startPanel = buttonStart.GetComponent<UIPanel>();
                        startPanel.depth = 100;
                        Vector3 guidePos = new Vector3(buttonStart.transform.localPosition.x, buttonStart.transform.localPosition.y + 20, 0);
                        GuideController.ShowOtherGuideStep(mapID, 2, guidePos, 380, 150);
                        return;
                    }
                }
                showAllPrice();

            };

            // On first play of these levels the free slot is labelled free, raised to panel depth
            // 100, and guide step 1 points at it.
            if (star == 0) {
                if (i == 0 && mapID == 9 || (i == 1 && (mapID == TYPE_MEAT || mapID == TYPE_WOOD) || i == 2 && mapID == 23)) {
                    rmbNums[i].GetComponent<UILabel>().text = "本次免费";
                    itemctrl.GetComponent<UIPanel>().depth = 100;
                    Vector3 guidePos = new Vector3(useItem.transform.localPosition.x, useItem.transform.localPosition.y, 0);
                    GuideController.ShowOtherGuideStep(mapID, 1, guidePos, 220, 220);
                }
            }

        }
        updateFriendRank();
        // On the player's current level, for levels up to 6, a guide hand points at the start
        // button.
        if (mapID == (int)UserModel.level && mapID <= 6)
        {
            ShowGuideHand(buttonStart, Vector3.one);
        }
    }

    public void showPop()
    {
    }

    /// <summary>
    /// Places an arrow prefab under target's parent, offset 57 right and 40 down from target, at
    /// panel depth 11 and sorting order 7.
    /// </summary>
    public static void ShowGuideHand(GameObject target, Vector3 handScale)
    {
        GameObject hand = ResourceManager.inst.InstantiatePrefab("gui/arrow", target.transform.parent);
        hand.GetComponent<UIPanel>().depth = 11;
        hand.GetComponent<UIPanel>().sortingOrder = 7;
		hand.transform.localPosition = new Vector3(target.transform.localPosition.x + 57f, target.transform.localPosition.y - 40f);
        hand.transform.localScale = handScale;
    }

    /// <summary>
    /// Rebuilds the ranking from friends' scores for the current level plus the player's own best
    /// score, highest first. Only the first 10 rows are drawn, while the player's place in the full
    /// list fills the summary labels.
    /// </summary>
    private void updateFriendRank()
    {
        //显示玩家自己的排名
        int childs = rankGrid.transform.childCount;
        // Always removes child 0, since DestroyImmediate shifts the next child into that index at
        // once.
        for (int i = 0; i < childs; i++)
        {
            DestroyImmediate(rankGrid.transform.GetChild(0).gameObject);
        }

        int myRank = 0;

        List<FriendRank> allRanks = new List<FriendRank>();
        List<FriendRank> friendRanks = FriendRankManager.GetFriendRanksByGameID(MainController.SceneID);
        Battle myBattle = BattleManager.GetBattleByLevel(MainController.SceneID);

        for (int i = 0; i < friendRanks.Count; i++)
        {
            allRanks.Add(friendRanks[i]);

        }
        // The player joins the list only with a battle record; without one myRank stays 0, the
        // rank label is empty and the score shows 0.
        if (myBattle != null)
        {
            myRank = 1;
            FriendRank battleRank = new FriendRank();
            battleRank.roleID = (long)UserModel.myId;
            battleRank.gameID = MainController.SceneID;
            battleRank.scroe = (int)myBattle.score;
            allRanks.Add(battleRank);
        }

        allRanks.Sort(onSort);
        string name = string.Empty;
        for (int i = 0; i < allRanks.Count; i++)
        {
            // Taken from the full sorted list, so the rank can exceed 10 although only 10 rows are
            // drawn.
            if (allRanks[i].roleID == (long)UserModel.myId)
            {
                myRank = i + 1;
            }
            if (i < 10)
            {
                GameObject rankPre = ResourceManager.inst.InstantiatePrefab("gui/FriendRank", rankGrid.transform);

                if (allRanks[i].roleID == (long)UserModel.myId)
                {
                    // Names longer than 4 characters become their first 3 plus an ellipsis; names
                    // of 4 or fewer show whole.
                    if (UserModel.nickName.Length <= 4)
                    {
                        name = UserModel.nickName;
                    }
                    else
                    {
                        name = UserModel.nickName.Substring(0, 3) + "...";
                    }
                    rankPre.transform.Find("name").GetComponent<UILabel>().text = name;
                    rankPre.transform.Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
                }
                else
                {
                    string friendName = FriendManager.GetFriendByID(allRanks[i].roleID).roleName;
                    if (friendName.Length <= 4)
                    {
                        name = friendName;
                    }
                    else
                    {
                        name = friendName.Substring(0, 3) + "...";
                    }
                    rankPre.transform.Find("name").GetComponent<UILabel>().text = name;
                    // A friend's head sprite is set only when its resource name is not empty;
                    // otherwise the prefab's sprite stays.
                    if (FriendManager.GetFriendByID(allRanks[i].roleID).roleResource != string.Empty)
                    {
                        rankPre.transform.Find("headIcon").GetComponent<UISprite>().spriteName = FriendManager.GetFriendByID(allRanks[i].roleID).roleResource;
                    }
                }
                rankPre.transform.Find("rank").GetComponent<UILabel>().text = (i + 1) + string.Empty;
                rankPre.transform.Find("score").GetComponent<UILabel>().text = allRanks[i].scroe + string.Empty;
                // Rows 1 to 3 get the no_1 to no_3 medal sprites; other rows clear it.
                rankPre.transform.Find("level").GetComponent<UISprite>().spriteName = (i < 3 ? ("no_" + (i + 1)) : string.Empty);
            }
        }
        rankGrid.GetComponent<UIGrid>().Reposition();

        if (UserModel.nickName.Length <= 4)
        {
            name = UserModel.nickName;
        }
        else
        {
            name = UserModel.nickName.Substring(0, 3) + "...";
        }
        nameLabel.GetComponent<UILabel>().text = name;
        headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
        // Ranks 1 to 3 get a medal sprite; rank 0 (no record) clears it, like the rank label.
        levelIcon.GetComponent<UISprite>().spriteName = myRank != 0 && myRank <= 3 ? "no_" + myRank : string.Empty;
        rankLabel.GetComponent<UILabel>().text = (myRank == 0 ? string.Empty : myRank + string.Empty);
        if (myBattle != null)
        {
            scoreLabel.GetComponent<UILabel>().text = myBattle.score + string.Empty;
        }
        else
        {
            scoreLabel.GetComponent<UILabel>().text = "0";
        }

    }

    /// <summary>
    /// Subtracting left from right sorts by score, highest first; 90 against 70 returns -20,
    /// placing 90 first.
    /// </summary>
    private int onSort(FriendRank left, FriendRank right)
    {
        return right.scroe - left.scroe;
    }

    /// <summary>
    /// The cost panel is shown only while allPrice is not 0.
    /// </summary>
    private void showAllPrice()
    {
        labelPrice.GetComponent<UILabel>().text = allPrice + string.Empty;
        if (allPrice == 0)
        {
            pricePanel.SetActive(false);
        }
        else
        {
            pricePanel.SetActive(true);
        }
    }

    /// <summary>
    /// Ignored while spriteFlash is active, which a start underway sets, so a second tap does not
    /// load twice. With at least 5 energy and enough money for the picks, it plays a 0.3 s flash
    /// tween and loads the scene when it ends. Short on money shows a tip; short on energy recycles
    /// this panel and asks for the BuyEnergy panel.
    /// </summary>
    private void StartClick(GameObject button = null)
    {
        MusicManager.instObj.PlaySound("sound/button");
        GuideController.HideGuide();
        if (spriteFlash.activeSelf) return;
        int level = MainController.SceneID;
        if (level >= 0)
        {
            if (UserModel.energy >= 5)
            {
                if (allPrice <= UserModel.money)
                {
                    spriteFlash.SetActive(true);
                    spriteFlash.transform.localPosition = new Vector3(-340, 825, 0);
                    TweenPosition.Begin(spriteFlash, 0.3f, new Vector3(-36, 9, 0));
                    StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { LoadScene(); }, 0.3f));

                }
                else
                {
                    PopManager.showtipsbig(gameObject.transform, 1);
                }
            }
            else
            {
                CacheGUI.inst.Recycle(gameObject);
                OpenPanelEvent eventBase = new OpenPanelEvent();
                eventBase.eventName = ModuleEvent.OPEN_PANEL;
                eventBase.path = "BuyEnergy";
                eventBase.param = true;
                EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(eventBase);
            }
        }
    }

    /// <summary>
    /// Sets BattleUI.isMain before asking GameStart to load the battle for the current SceneID.
    /// </summary>
    void LoadScene()
    {
        BattleUI.isMain = true;
        GameStart.loadScene.Call(MainController.SceneID);
    }

    /// <summary>
    /// Broadcasts CHECK_SHOW_HAND and recycles the panel, which runs OnDisable. From the battle
    /// scene without an active GameController, it loads the main scene.
    /// </summary>
    private void CloseClick(GameObject button)
    {
        EventDispatcher.Instance().DispatchEvent(ModuleEvent.CHECK_SHOW_HAND, null);
        MusicManager.instObj.PlaySound("sound/button");
        CacheGUI.inst.Recycle(gameObject);
        if(Application.loadedLevelName == "battle")
        {
			if(GameController.instObj == null || GameController.instObj.isActive != true)
			{
				ResourceManager.inst.LoadLevel("main");
			}
        }
    }

    // Update is called once per frame
    void Update()
    {
    }
}
