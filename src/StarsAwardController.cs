/*
 * Shows the star-count awards of the current world map as a paged, scrollable list of prefabs and
 * lets the player claim each one. initaward fills nowAwards and awardPrefabs in the same order,
 * adds one page dot per award, then calls updateButton to set each claim button. updateButton
 * reads the claimed levels for the map from the JSON string UserModel.starAward. A click grants
 * the item, appends the award's level to that JSON and stores it, and a PLAYER_CHANGE event reruns
 * updateButton. Scroll callbacks move the highlight dot to the page in view.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;

public class StarsAwardController : MonoBehaviour
{
    public GameObject pagePanel;
	public GameObject pageGrid;
    public GameObject scrollView;
    public GameObject awardPrefab;
    public GameObject pagepoint;
    /// <summary>
    /// Highlight sprite placed on the dot in pageIcons that matches currPage; created anew in
    /// initaward.
    /// </summary>
    UISprite currPageIcon;
    /// <summary>
    /// 1-based index of the award in view; moveScrollView clamps it to the grid's child count.
    /// </summary>
    public int currPage = 1;
    List<UISprite> pageIcons;
    public GameObject starAni;
    /// <summary>
    /// Paired by index with awardPrefabs: awardPrefabs[i] is the prefab built for nowAwards[i],
    /// which updateButton and movetonewaward rely on.
    /// </summary>
    List<Starsaward> nowAwards;
    List<GameObject> awardPrefabs;

    void Start()
    {
        nowAwards = new List<Starsaward>();
        awardPrefabs = new List<GameObject>();
		// Both the momentum phase and the stop of a drag recompute the page, so the dot follows
		// the list while it moves and settles on the final page.
		pagePanel.GetComponent<UIScrollView>().onMomentumMove = moveScrollView;
		pagePanel.GetComponent<UIScrollView>().onStoppedMoving = moveScrollView;
        pageIcons = new List<UISprite>();
        updateaward();
        // Registered after the list is built, so the handler finds awardPrefabs filled; OnDestroy
        // removes the same delegate.
        EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, onAwardChange);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, onAwardChange);
    }

    void onAwardChange(EventBase eb)
    {
        updateButton();
    }

    void updateButton()
    {
        List<int> levels = new List<int>();
        // If the stored JSON does not parse, levels stays empty and every award with enough stars
        // shows as claimable.
        JSONNode awardJson = JSONNode.Parse(UserModel.starAward);
        if (awardJson != null)
        {
            // The map's entry is turned back into text and split by jsonToList; an entry [3,5]
            // yields levels 3 and 5.
            levels = jsonToList(awardJson[UserModel.currentWorldMap.ToString()].ToString());
        }
        for (int i = 0; i < nowAwards.Count; i++)
        {
            // Not enough stars yet: the button stays enabled, and its click handler then closes
            // this panel and scrolls the map instead of granting anything.
            if (nowAwards[i].stars > WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap))
            {
                awardPrefabs[i].transform.Find("b2").GetComponent<UIButton>().isEnabled = true;
                awardPrefabs[i].transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big2";
                awardPrefabs[i].transform.Find("b2").transform.Find("Label").GetComponent<UILabel>().effectColor = new Color32(122, 4, 4, 255);
                awardPrefabs[i].transform.Find("b2").Find("Label").GetComponent<UILabel>().text = "去获取星星";
            }
            else
            {
                bool hasget = false;
                // An award counts as claimed when its level matches a stored entry.
                for (int j = 0; j < levels.Count; j++)
                {
                    if (nowAwards[i].level == levels[j])
                    {
                        hasget = true;
                        break;
                    }
                }
                awardPrefabs[i].transform.Find("b2").GetComponent<UIButton>().isEnabled = !hasget;
                awardPrefabs[i].transform.Find("b2").Find("Label").GetComponent<UILabel>().text = (hasget ? "已领取" : "领取奖励");
                awardPrefabs[i].transform.Find("b2").GetComponent<UISprite>().border = new Vector4(35f, 35f, 35f, 35f);
                awardPrefabs[i].transform.Find("b2").Find("Label").GetComponent<UILabel>().effectColor = (hasget ? new Color32(160, 160, 160, 255) : new Color32(105, 151, 17, 255));
                // If the first award is already claimed, the grid recenters on the second one, when
                // there is one, after a short delay so the grid layout can settle first.
                if (hasget && i == 0 && awardPrefabs.Count > 1)
                {
                    Invoke("movetonewaward", 0.005f);
                }
            }
        }
    }

    void movetonewaward()
    {
        // Called only when there are at least two awards.
        pageGrid.GetComponent<UICenterOnChild>().CenterOn(awardPrefabs[1].transform);
    }

    /// <summary>
    /// Reads a flat int array by stripping brackets and splitting on commas rather than walking the
    /// JSON; "[2,4]" returns 2 and 4, and an empty string returns an empty list because its single
    /// empty part fails to parse.
    /// </summary>
    List<int> jsonToList(string str)
    {
        List<int> res = new List<int>();
        // The click handler stores bare numbers; parts that do not parse as ints are dropped.
        string[] strs = str.Replace("[", string.Empty).Replace("]", string.Empty).Split(',');
        for (int i = 0; i < strs.Length; i++)
        {
            int value;
            if (int.TryParse(strs[i], out value))
            {
                res.Add(value);
            }
        }
        return res;
    }

    /// <summary>
    /// Destroying the panel object runs OnDestroy, which drops the PLAYER_CHANGE listener.
    /// </summary>
    public void OnClose()
    {
        MusicManager.instObj.PlaySound("sound/button");
        DestroyObject(gameObject);
    }

	/// <summary>
	/// Keeps currPage while its award's button is still visible in the panel; otherwise takes the
	/// first grid child whose button is visible, then moves the highlight onto that page's dot.
	/// </summary>
	void moveScrollView()
	{
        if (currPage > pageGrid.transform.childCount) currPage = pageGrid.transform.childCount;
        UISprite pageButton = pageGrid.transform.GetChild(currPage - 1).Find("b2").GetComponent<UISprite>();
		if (!pagePanel.GetComponent<UIPanel>().IsVisible(pageButton))
		{
			for (int i = 0; i < pageGrid.transform.childCount; i++)
			{
                pageButton = pageGrid.transform.GetChild(i).Find("b2").GetComponent<UISprite>();
				if (pagePanel.GetComponent<UIPanel>().IsVisible(pageButton))
				{
                    currPage = i + 1;
					break;
				}
			}
		}
        // pageIcons holds one dot per award in grid order, so currPage-1 indexes the same position
        // as the grid child.
        currPageIcon.transform.localPosition = pageIcons[currPage-1].transform.localPosition;
	}

    void updateaward()
    {
        initaward();
    }

    /// <summary>
    /// Rebuilds the award list, page dots and button states from StarsawardManager data for the
    /// current world map.
    /// </summary>
    void initaward()
    {
        nowAwards = StarsawardManager.getawarddata((int)UserModel.currentWorldMap);
        // The count is read before the loop because each DestroyImmediate removes child 0 at once
        // and the next child moves into index 0.
        int childs = pageGrid.transform.childCount;
        for (int i = 0; i < childs; i++)
        {
            GameObject.DestroyImmediate(pageGrid.transform.GetChild(0).gameObject);
        }
        awardPrefabs.Clear();
        for (int i = 0; i < nowAwards.Count; i++)
        {
            GameObject award = ResourceManager.inst.InstantiatePrefab("gui/Award", pageGrid.transform);
            award.transform.Find("item").GetComponent<UISprite>().spriteName = ItemDataManager.getData(nowAwards[i].itemID).png;
            award.transform.Find("Label").GetComponent<UILabel>().text = "需要获得" + nowAwards[i].stars + "颗星可以领取:";
            award.transform.Find("itemnum").GetComponent<UILabel>().text = "x" + nowAwards[i].num.ToString();
            // The difference is the stars still missing on this map: 12 needed with 9 held shows
            // 3; zero or less takes the enough-stars text.
            if (nowAwards[i].stars - WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap) > 0)
            {
                award.transform.Find("Label 2").GetComponent<UILabel>().text = "只需本地图再收集" + (nowAwards[i].stars - WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap)) + "颗星星";
            }
            else
            {
                award.transform.Find("Label 2").GetComponent<UILabel>().text = "已经收集了足够多的星星";
            }

            // Copies i so each click handler keeps its own award index rather than the loop's
            // final value.
            int index = i;
            UIEventListener.Get(award.transform.Find("b2").gameObject).onClick = (GameObject button) =>
            {
                MusicManager.instObj.PlaySound("sound/button");
                // The star check runs again at click time because the button stays enabled when
                // stars are missing.
                if (WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap) >= nowAwards[index].stars)
                {
                    int id = nowAwards[index].itemID;
                    // Item ids 21, 23 and 22 raise the money, energy and rmb totals through
                    // SqliteManager; every other id is added as an inventory item.
                    if (id == 21)
                    {
                        SqliteManager.Instance.UpdateUserMoney((int)UserModel.money + nowAwards[index].num, 16);
                    }
                    else if (id == 23)
                    {
                        SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy + nowAwards[index].num, 5);
                    }
                    else if (id == 22)
                    {
                        SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb + nowAwards[index].num, 9, string.Empty);
                    }
                    else
                    {
                        ItemManager.addItem(id, nowAwards[index].num, 9);
                    }
                    // Disables the button at once; its text is left for updateButton to set.
                    button.GetComponent<UIButton>().isEnabled = false;
                    JSONNode awardJson = JSONNode.Parse(UserModel.starAward);
                    // Starts from an empty object when nothing has been stored yet.
                    if (awardJson == null) awardJson = JSONNode.Parse("{}");
                    // When the map's entry reads as empty text, an empty array is added under the
                    // map's key before the level is appended.
                    if (awardJson[UserModel.currentWorldMap.ToString()].ToString() == string.Empty)
                    {
                        awardJson.Add(UserModel.currentWorldMap.ToString(), JSONNode.Parse("[]"));
                    }
                    // Re-parses after Add; the array added above stays a real array that the
                    // following Add can append to.
                    awardJson = JSONNode.Parse(awardJson.ToString());
                    // Stores the award's level as a bare number, which updateButton compares with
                    // Starsaward.level.
                    awardJson[UserModel.currentWorldMap.ToString()].Add(JSONNode.Parse(nowAwards[index].level.ToString()));
                    // The whole JSON string is written back, and a StarLog with the map, level and
                    // current Unix time is inserted for this claim.
                    SqliteManager.Instance.UpdateUserStarAward(awardJson.ToString());
                    StarLog sl = new StarLog();
                    sl.sceneID = (int)UserModel.currentWorldMap;
                    sl.level = nowAwards[index].level;
                    sl.time = Convert.ToInt32(DateTimeUtil.GetUnixTime(System.DateTime.Now));
                    SqliteManager.Instance.InsertStarAwardData(sl);
                }
                else
                {
                    // Not enough stars: closes this panel and scrolls the map panel vertically
                    // toward the current map point.
                    DestroyObject(gameObject);
                    GameObject mapPanel = LogicController.instObj.mapPanel;
                    Vector3 distance = Vector3.zero;
                    Vector3 mapPanelLocalPosition = mapPanel.transform.localPosition;
                    Vector3 currentPoint = MapPointDataManager.GetCurrentPoint();
                    // Clamps the target y to the range -610 to 610; a point at y 800 is treated as
                    // 610.
                    if (currentPoint.y > 610f)
                    {
                        currentPoint.y = 610f;
                    }
                    if (currentPoint.y < -610f)
                    {
                        currentPoint.y = -610f;
                    }
                    // Moves by the gap between the negated point and the panel's current y, so the
                    // panel ends at local y -point.y; point 300 with panel -100 gives a move of
                    // -200.
                    distance.y = -currentPoint.y - mapPanelLocalPosition.y;
                    mapPanel.GetComponent<UIScrollView>().MoveRelative(distance);
                }
                // Runs after both the claim and the redirect branch.
                LogicController.instObj.initStarAward();
            };
            awardPrefabs.Add(award);
        }
        // Lays out the new prefabs now, before the dots are placed and updateButton may recenter
        // on the second award.
        pageGrid.GetComponent<UIGrid>().Reposition();
        int awardsCount = nowAwards.Count;
        pageIcons.Clear();
        childs = pagepoint.transform.childCount;
        int pointsLength = 0;
		UIAtlas atlas = ResourceManager.inst.LoadComponent<UIAtlas>("atlas/gui");
        for (int i = 0; i < awardsCount; i++)
        {
            // Ends as (count-1)*30, the span from the first dot to the last.
            pointsLength = i * POINT_INTERVAL;
            pageIcons.Add(NGUITools.AddSprite(pagepoint, atlas,  "bag_dian1"));
            pageIcons[i].transform.localScale = Vector3.one;
            pageIcons[i].transform.localPosition = new Vector3(i * POINT_INTERVAL, 0, 0);
            pageIcons[i].MakePixelPerfect();
        }
        // The highlight dot is added after the plain dots and starts on the first one at x 0.
        currPageIcon = NGUITools.AddSprite(pagepoint, atlas, "bag_dian2");
        currPageIcon.transform.localScale = Vector3.one;
        currPageIcon.transform.localPosition = Vector3.zero;
        currPageIcon.MakePixelPerfect();
        // Shifts the dot row left by half its span to center it; 4 awards give a span of 90 and an
        // x of -45.
        pagepoint.transform.localPosition =new Vector3(-pointsLength/2,-190,0);
        updateButton();
    }

    void Update()
    {
    }
    /// <summary>
    /// Horizontal spacing in pixels between neighbouring page dots.
    /// </summary>
    private const int POINT_INTERVAL = 30;
}
