/*
 * Runs the level-complete screen. SetInfo plays the win sound, counts the score up, reveals the
 * earned stars and then the next button after delays, grants each listed reward, flags a new best
 * score and builds the friend ranking. While this component is alive, every FRIEND_RANK_CHANGE
 * event rebuilds the ranking. The listener is added in Start and removed in OnDestroy.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System;

public class BattleWin : MonoBehaviour
{
    void Start()
    {
        EventDispatcher.Instance().addEventListener(ModuleEvent.FRIEND_RANK_CHANGE, this.onFriendRankChange);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.FRIEND_RANK_CHANGE, this.onFriendRankChange);
    }

    private void onFriendRankChange(EventBase eb)
    {
        this.updateFriendRank();
    }

    public void SetInfo(int _sceneID, int _score, int _star, string rewardsStr)
    {
        this.score = _score;

        MusicManager.instObj.PlaySound("sound/battleWin", true);

        // Entries are separated by ';' and each one is "id=sprite=amount". For example, "3=icon=2"
        // shows sprite icon with the text 2 and grants 2 of id 3. Only the first three entries are
        // used.
        string[] rewards = rewardsStr.Split(';');

        btn_next.SetActive(false);
        // The stars use delays 0, 1 and 2 and the button uses _star, so the button appears after
        // the last earned star.
        StartCoroutine(ShowNextButton(1 * _star));

        this.txt_score.GetComponent<LabelRun>().StartRun(0, this.score, _star + 0.5f);
        for (int i = 0; i < 3; i++)
        {
            GameObject star = this.stars[i];
            star.SetActive(false);
            if (i < _star)
            {
                StartCoroutine(ShowStar(star, 1 * i));
            }
            if (i < rewards.Length)
            {
                string reward = rewards[i];
                string[] subreward = reward.Split('=');
                this.rewardsItems[i].GetComponent<UISprite>().spriteName = subreward[1];
                this.rewardsItems[i].transform.Find("txt_num").GetComponent<UILabel>().text = subreward[2];
                this.rewardsItems[i].SetActive(true);

                int id = int.Parse(subreward[0]);
                if (id == (int)ItemDefine.ItemIDDefind.MONEY_ID)
                {
                    // Money is added straight to the stored balance.
                    SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + int.Parse(subreward[2]), 17);

                }
                else if (id == (int)ItemDefine.ItemIDDefind.ENERGY_ID)
                {
                    // Energy is granted only when below the maximum and is capped there. For
                    // example, energy 8, maximum 10 and a reward of 5 gives 10.
                    if (UserModel.energy < UserModel.getMaxEnergy())
                    {
                        int energy = UserModel.energy + int.Parse(subreward[2]);
                        energy = energy > UserModel.getMaxEnergy() ? UserModel.getMaxEnergy() : energy;
                        SqliteManager.Instance.UpdateUserEnergy(energy, (int)ItemDefine.EnergySource.PRODUCT);
                    }
                }
                else
                {
                    // Any other id is added as an item, with the battle ID attached.
                    ItemManager.addItem(id, int.Parse(subreward[2]), (int)ItemDefine.ItemSource.PASS, GameController.BattleID);
                }
            }
            else
            {
                this.rewardsItems[i].SetActive(false);
            }

        }

        Battle battle = BattleManager.GetBattleByLevel(_sceneID);
        // The best-score effect shows when there is no stored record or this score reaches it.
        if (battle == null || this.score >= (int)battle.score)
        {
            this.bestEffect.SetActive(true);
        }

        this.updateFriendRank();
    }

    IEnumerator ShowStar(GameObject star, float time)
    {
        // Yielding a plain object waits one frame before the delayed activation is scheduled.
        yield return star;
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { star.SetActive(true); }, time));
    }

    IEnumerator ShowNextButton(float time)
    {
        yield return true;
        StartCoroutine(DelayToInvoke.DelayToInvokeDo(() => { btn_next.SetActive(true); }, time));
    }

    private void updateFriendRank()
    {
        // The child count is taken before the loop. DestroyImmediate removes each child at once,
        // so child 0 is always the next one.
        int max = this.rankGrid.transform.childCount;
        for (int i = 0; i < max; i++)
        {
            DestroyImmediate(this.rankGrid.transform.GetChild(0).gameObject);
        }

        int selfRank = 0;
        List<FriendRank> sorts = new List<FriendRank>();
        List<FriendRank> ranks = FriendRankManager.GetFriendRanksByGameID(MainController.SceneID);
        Battle battle = BattleManager.GetBattleByLevel(MainController.SceneID);
        // Friend scores are merged with the player's own stored score, when a record exists, and
        // sorted in descending order. Only the top 10 get rows, but the player's rank is taken
        // from any position.
        for (int i = 0; i < ranks.Count; i++)
        {
            sorts.Add(ranks[i]);
        }

        if (battle != null)
        {
            // A placeholder that the position after sorting overwrites.
            selfRank = 1;

            FriendRank rankData = new FriendRank();
            rankData.roleID = UserModel.myId;
            rankData.gameID = MainController.SceneID;
            rankData.scroe = (int)battle.score;
            sorts.Add(rankData);
        }

        sorts.Sort(this.onSort);
        string name = string.Empty;
        for (int i = 0; i < sorts.Count; i++)
        {
            if (sorts[i].roleID == UserModel.myId)
            {
                selfRank = i + 1;
            }
            if (i < 10)
            {
                GameObject prefab = ResourceManager.inst.InstantiatePrefab("gui/FriendRank", this.rankGrid.transform);
                if (sorts[i].roleID == UserModel.myId)
                {
                    // Names longer than 4 characters are cut to 3 plus "...", so a 6-character
                    // name shows 3 characters and the dots.
                    if (UserModel.nickName.Length <= 4)
                    {
                        name = UserModel.nickName;
                    }
                    else
                    {
                        name = UserModel.nickName.Substring(0, 3) + "...";
                    }
                    prefab.transform.Find("name").GetComponent<UILabel>().text = name;
                    prefab.transform.Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;
                }
                else
                {
                    string pName = FriendManager.GetFriendByID(sorts[i].roleID).roleName;

                    if (pName.Length <= 4)
                    {
                        name = pName;
                    }
                    else
                    {
                        name = pName.Substring(0, 3) + "...";
                    }

                    prefab.transform.Find("name").GetComponent<UILabel>().text = name;
                    // Without a resource name, the row keeps the prefab's default head sprite.
                    if (FriendManager.GetFriendByID(sorts[i].roleID).roleResource != string.Empty)
                    {
                        prefab.transform.Find("headIcon").GetComponent<UISprite>().spriteName = FriendManager.GetFriendByID(sorts[i].roleID).roleResource;
                    }
                }
                prefab.transform.Find("rank").GetComponent<UILabel>().text = (i + 1) + string.Empty;
                prefab.transform.Find("score").GetComponent<UILabel>().text = sorts[i].scroe + string.Empty;
                // Only the top three rows get a medal sprite: "no_1", "no_2" or "no_3".
                prefab.transform.Find("level").GetComponent<UISprite>().spriteName = i < 3 ? "no_" + (i + 1) : string.Empty;
            }
        }
        this.rankGrid.GetComponent<UIGrid>().Reposition();

        if (UserModel.nickName.Length <= 4)
        {
            name = UserModel.nickName;
        }
        else
        {
            name = UserModel.nickName.Substring(0, 3) + "...";
        }
        this.nameLabel.GetComponent<UILabel>().text = name;
        this.headIcon.GetComponent<UISprite>().spriteName = UserModel.head;

        this.levelIcon.GetComponent<UISprite>().spriteName = selfRank != 0 && selfRank <= 3 ? "no_" + selfRank : string.Empty;
        // A rank of 0 means the player has no record, so the rank label is left blank.
        this.rankLabel.GetComponent<UILabel>().text = selfRank == 0 ? string.Empty : selfRank + string.Empty;

        if (battle != null)
        {
            this.scoreLabel.GetComponent<UILabel>().text = battle.score + string.Empty;
        }
        else
        {
            this.scoreLabel.GetComponent<UILabel>().text = "0";
        }
    }

    private int onSort(FriendRank left, FriendRank right)
    {
        // Higher scores sort first.
        return right.scroe - left.scroe;
    }

    void Update()
    {
    }

    public void RestartGame()
    {
        // Reloads the "main" scene.
        ResourceManager.inst.LoadLevel("main");
    }

    public GameObject[] stars;
    public GameObject[] rewardsItems;
    public GameObject txt_score;
    public GameObject btn_next;
    public GameObject bestEffect;
    public GameObject nameLabel;
    public GameObject headIcon;
    public GameObject rankLabel;
    public GameObject scoreLabel;
    public GameObject levelIcon;
    public GameObject rankGrid;
    private int score;
}
