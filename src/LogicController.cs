/*
 * Runs the world-map main screen. It builds the map prefab for the world in
 * UserModel.currentWorldMap and fills a reused pool of stage nodes. It also places the player's
 * head marker, scrolls the panel toward the current stage, and refreshes the star bar, the
 * star-award hint and the unlock buttons. Awake wires the button clicks and event listeners, and
 * OnDestroy removes those listeners. Reset rebuilds everything on Start and again on each later
 * enable. Left and right clicks change the viewed world, clamped to 1..OpenWorldID, and rebuild
 * the map through updateMap.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using LitJson;
using System.Collections;

public class LogicController : MonoBehaviour
{

	/// <summary>
	/// Holds the most recently awakened instance, assigned in Awake.
	/// </summary>
	public static LogicController instObj;
	public GameObject numBar;
	public GameObject starsCount;
	public GameObject starsAward;
	public GameObject bagButton;
	public GameObject friendButton;
	public GameObject shopButton;
	public GameObject mailButton;
	public GameObject mail_num;
	public GameObject configButton;
	public GameObject leftButton;
	public GameObject rightButton;
	public GameObject setButton;
	public GameObject aboutButton;
	public GameObject unlockButton;
	public GameObject expectedButton;
    public GameObject scrollView;
	public GameObject mapPanel;
	/// <summary>
	/// Side buttons that get restacked vertically; only the active ones take a slot (see
	/// delayUpdatePositon).
	/// </summary>
	public GameObject[] hideButtons;
	/// <summary>
	/// Set to false in showMap; nothing in this class sets it to true.
	/// </summary>
	public bool hasNowStage;
	public GameObject mask;
	public GameObject nodeMap;
	public GameObject starNum;
	/// <summary>
	/// One flag per entry in nowAwards: true when the star threshold is met and that award's level
	/// is not in the claimed list.
	/// </summary>
	private bool[] isGet;
	GameObject _map;
	GameObject _head;
	/// <summary>
	/// A pool of node instances reused across worlds; nodes past the current map's point count are
	/// hidden rather than destroyed.
	/// </summary>
	GameObject[] spotNodes;
	List<Starsaward> nowAwards;
	/// <summary>
	/// Becomes 1 after Start, so OnEnable calls Reset only on re-enables; the first OnEnable runs
	/// before Start, while this is still 0.
	/// </summary>
	int resetCount = 0;
	/// <summary>
	/// Accumulator written by getResourceEffect and localToWorldPosition.
	/// </summary>
	Vector3 worldPositon;

	private void Awake()
	{
		instObj = this;
		// The capacity of 20 matches the "% 20" node index used in initHead, ShowHand and
		// PlayHeadMove.
		spotNodes = new GameObject[20];
		nowAwards = new List<Starsaward>();
		UIEventListener.Get(starsAward).onClick = OnStarsClick;
		UIEventListener.Get(bagButton).onClick = OnBagClick;
		UIEventListener.Get(friendButton).onClick = onFriendClick;
		UIEventListener.Get(mailButton).onClick = onMailClick;
		UIEventListener.Get(shopButton).onClick = onShopClick;
		UIEventListener.Get(configButton).onClick = onConfigClick;
		UIEventListener.Get(leftButton).onClick = onLeftClick;
		UIEventListener.Get(rightButton).onClick = onRightClick;
		UIEventListener.Get(setButton).onClick = onSetClick;
		UIEventListener.Get(aboutButton).onClick = onAboutClick;
		UIEventListener.Get(unlockButton).onClick = onUnlockClick;
		UIEventListener.Get(expectedButton).onClick = onExpectedClick;
		// Each of these four listeners is removed in OnDestroy, so any listener added here needs a
		// matching removal there.
		EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_COUNT_CHANGED, OnMailCountChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.BATTLE_CHANGE, OnBattleChange);
		EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);
	}

	void Reset()
	{
		// The mail button stays hidden until OnMailCountChange reports a nonzero count.
		mailButton.SetActive(false);
		MailModel.init();
		MailModel.getMailList(true);
		updateMap();
		initUnlock();
		initButtonPositon();
		getResourceEffect();
	}

	private void Start()
	{
		Reset();
		resetCount++;
	}
	private void OnEnable()
	{
		if (resetCount != 0)
			Reset();
	}

	public void initButtonPositon()
	{
		updatePositon();
	}

	void updatePositon()
	{
		StartCoroutine(delayUpdatePositon());
	}

	/// <summary>
	/// Waiting for end of frame lets activeSelf changes made earlier in the frame settle before
	/// restacking. For example, three active buttons go to y=300, 160 and 20; inactive ones keep
	/// their old position, and x is never changed.
	/// </summary>
	IEnumerator delayUpdatePositon()
	{
		yield return new WaitForEndOfFrame();
		int index = 1;
		for (int a = 0; a < hideButtons.Length; a++)
		{
			if (hideButtons[a].activeSelf)
			{
				float buttonX = hideButtons[a].transform.localPosition.x;
				hideButtons[a].transform.localPosition = new Vector3(buttonX, 440 - index * 140);
				index++;
			}
		}
	}

	/// <summary>
	/// Walks up the parent chain, adding each parent's local x and y to worldPositon, including the
	/// root's own local position. Scale and rotation are ignored, so the result is a sum of local
	/// offsets.
	/// </summary>
	void localToWorldPosition(GameObject obj)
	{
		if (obj.transform != transform.root)
		{
			worldPositon.x += obj.transform.parent.localPosition.x;
			worldPositon.y += obj.transform.parent.localPosition.y;
			localToWorldPosition(obj.transform.parent.gameObject);
		}
	}

	/// <summary>
	/// Plays fly-in effects from the node of the last played stage (GameController.SceneID), but
	/// only when that stage belongs to the world being shown. Each pending counter is reset to 0
	/// after use, so its effect plays once.
	/// </summary>
	void getResourceEffect()
	{
		if (GameController.SceneID == 0)
		{
			return;
		}
		if (WorldMapDataManager.GetWorldMapByLevel(GameController.SceneID) != (int)UserModel.currentWorldMap)
		{
			return;
		}
		// Gives the stage's node index within this world; for example, a first stage of 21 and
		// SceneID 25 give node 4.
		int nodeIndex = GameController.SceneID - WorldMapDataManager.GetData((int)UserModel.currentWorldMap).first;
		worldPositon = spotNodes[nodeIndex].transform.localPosition;
		localToWorldPosition(spotNodes[nodeIndex]);
		worldPositon.x += 10;
		if (SqliteManager.Instance.energyCount > 0)
		{
			// A separate effect prefab is instantiated for each resource type before
			// GetResourceEffect.instObj is used.
			ResourceManager.inst.InstantiatePrefab("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource(3, SqliteManager.Instance.energyCount, worldPositon);
			SqliteManager.Instance.energyCount = 0;
		}
		if (SqliteManager.Instance.rmbCount > 0)
		{
			ResourceManager.inst.InstantiatePrefab("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource(1, SqliteManager.Instance.rmbCount, worldPositon);
			SqliteManager.Instance.rmbCount = 0;
		}
		if (SqliteManager.Instance.moneyCount > 0)
		{
			ResourceManager.inst.InstantiatePrefab("effect/getresource", transform.root);
			GetResourceEffect.instObj.getResource(2, SqliteManager.Instance.moneyCount, worldPositon);
			SqliteManager.Instance.moneyCount = 0;
		}
	}

	private void updateMap()
	{
		initHead();
		showMap();
	}

	private void OnPlayerChange(EventBase eb)
	{
		initHead();
	}
	private void OnBattleChange(EventBase eb)
	{
		initUnlock();
	}

	/// <summary>
	/// Has three outcomes: at max stage, only the expected button shows; when the next world can be
	/// unlocked, only the unlock button shows; otherwise both are hidden.
	/// </summary>
	private void initUnlock()
	{
		if (UserModel.level >= UserModel.MAX_STAGE_NUM)
		{
			unlockButton.SetActive(false);
			expectedButton.SetActive(true);
		}
		else if (WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1))
		{
			unlockButton.SetActive(true);
			expectedButton.SetActive(false);
			// The star requirement is read from the currently open world's data, not the next
			// world's, and the sprite animation runs only when total stars reach it.
			int unlockStar = WorldMapDataManager.GetData((int)UserModel.OpenWorldID).unlockstar;
			int allStars = BattleManager.GetAllSatr();
			unlockButton.transform.Find("Sprite").GetComponent<Animator>().enabled = allStars >= unlockStar;
		}
		else
		{
			unlockButton.SetActive(false);
			expectedButton.SetActive(false);
		}
	}

	/// <summary>
	/// Decides whether the star-award icon animates. An award counts as claimable when its star
	/// threshold is at most the stars earned in this world and its level is not in the claimed
	/// list. That list is read from the UserModel.starAward JSON under the current world's key. The
	/// loop stops at the first claimable award, so later isGet entries stay false.
	/// </summary>
	public void initStarAward()
	{
		nowAwards = StarsawardManager.getawarddata((int)UserModel.currentWorldMap);
		List<int> claimedLevels = new List<int>();
		JSONNode starAwardJson = JSONNode.Parse(UserModel.starAward);
		if (starAwardJson != null)
		{
			// For example, starAward {"2":[1,3]} while viewing world 2 gives a claimed list of
			// [1,3].
			claimedLevels = jsonToList(starAwardJson[UserModel.currentWorldMap.ToString()].ToString());
		}
		bool hasClaimable = false;
		isGet = new bool[nowAwards.Count];
		for (int d = 0; d < nowAwards.Count; d++)
		{
			if (nowAwards[d].stars <= WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap))
			{
				isGet[d] = true;
				for (int e = 0; e < claimedLevels.Count; e++)
				{
					if (nowAwards[d].level == claimedLevels[e])
					{
						isGet[d] = false;
						break;
					}
				}
			}
			if (isGet[d])
			{
				hasClaimable = true;
				break;
			}
		}
		if (hasClaimable)
		{
			starNum.GetComponent<Animator>().enabled = true;
			starNum.GetComponent<Animator>().Play("tipstaraward");
		}
		else
		{
			starNum.GetComponent<Animator>().enabled = false;
			// Resets the scale and rotation that the hint animation may have left behind.
			starNum.GetComponent<UISprite>().transform.localScale = Vector3.one;
			starNum.GetComponent<UISprite>().transform.localRotation = Quaternion.Euler(0, 0, 0);
		}
	}

	/// <summary>
	/// Strips the brackets, splits on commas and keeps only pieces that parse as integers. For
	/// example, "[3, 6,9]" gives [3,6,9] (surrounding spaces are accepted), and "[]" gives an empty
	/// list.
	/// </summary>
	List<int> jsonToList(string str)
	{
		List<int> values = new List<int>();
		string[] strs = str.Replace("[", string.Empty).Replace("]", string.Empty).Split(',');
		int value;
		for (int i = 0; i < strs.Length; i++)
		{
			if (int.TryParse(strs[i], out value))
				values.Add(value);
		}
		return values;
	}

	private void showMap()
	{
		hasNowStage = false;
		// Destroys the previous world's map before creating the new one; otherwise maps would
		// stack under nodeMap.
		DestroyObject(_map);
		_map = ResourceManager.inst.InstantiatePrefab("gui/" + WorldMapDataManager.GetData((int)UserModel.currentWorldMap).map, nodeMap.transform);
		_map.transform.localPosition = Vector3.zero;
		// The arrows mirror the clamps in onLeftClick and onRightClick: left is hidden on world 1,
		// and right is hidden at or past OpenWorldID.
		leftButton.SetActive(((int)UserModel.currentWorldMap == 1) ? false : true);
		rightButton.SetActive(((int)UserModel.currentWorldMap >= (int)UserModel.OpenWorldID) ? false : true);
		List<Vector3> nodeList = MapPointDataManager.GetPointsByMap((int)UserModel.currentWorldMap);
		// Creates pool entries lazily. Points beyond the pool size of 20 get no node, and unused
		// nodes are only deactivated.
		for (int li = 0; li < spotNodes.Length; li++)
		{
			if (li < nodeList.Count)
			{
				if (spotNodes[li] == null)
				{
					GameObject item = ResourceManager.inst.InstantiatePrefab("gui/main_mapnode", nodeMap.transform);
					// Pointing the node's drag handler at the map's scroll view lets a drag that
					// starts on a node scroll the map.
					item.transform.Find("btn_start").GetComponent<UIDragScrollView>().scrollView = mapPanel.GetComponent<UIScrollView>();
					spotNodes[li] = item;
				}
				spotNodes[li].SetActive(true);
				spotNodes[li].transform.localPosition = nodeList[li];
				spotNodes[li].transform.Find("btn_start").GetComponent<SelectMap>().UpdateData(li);
			}
			else
			{
				if (spotNodes[li] != null)
				{
					spotNodes[li].SetActive(false);
				}
			}
		}

		Vector3 panelPo = Vector3.zero;
		Vector3 panelMapPo = mapPanel.transform.localPosition;
		Vector3 nodePo = MapPointDataManager.GetCurrentPoint();
		// Clamps the target to ±610, so a node at y=800 is treated as y=610.
		if (nodePo.y > 610)
		{
			nodePo.y = 610;
		}
		if(nodePo.y < -610)
		{
			nodePo.y = -610;
		}
		// Computes the offset that brings the panel's local y to -nodePo.y. For example, a node at
		// 300 with the panel at -100 gives a move of -200.
		panelPo.y = -nodePo.y - panelMapPo.y;
		mapPanel.GetComponent<UIScrollView>().MoveRelative(panelPo);

		initStarAward();
		updateStarsNum();

	}
	/// <summary>
	/// Turns the star share into a bar offset within -97..0. For example, a world with stages 1..20
	/// has 60 possible stars; 30 earned gives 0.5, then (int)(-48.5) = -48, and the label reads
	/// "30/60".
	/// </summary>
	void updateStarsNum()
	{
		WorldMapData wmd = WorldMapDataManager.GetData((int)UserModel.currentWorldMap);
		double starShare = Convert.ToDouble(Convert.ToDouble(WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap)) / Convert.ToDouble((wmd.last - wmd.first + 1) * 3));
		int bar = (int)((starShare - 1) * 97);
		if (bar < -97)
		{
			bar = -97;
		}
		else if (bar > 0)
		{
			bar = 0;
		}
		numBar.transform.localPosition = new Vector3(bar, 0, 0);
		starsCount.GetComponent<UILabel>().text = WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap) + "/" + ((wmd.last - wmd.first + 1) * 3);
	}

	/// <summary>
	/// Uses UserModel.level, minus one when the next world can be unlocked, and hides the head when
	/// that level is past this world's last stage. Otherwise it puts the head on node (level-1)%20;
	/// for example, level 25 gives node 4.
	/// </summary>
	void initHead()
	{
		int level = UserModel.level;
		bool hasUnlock = WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1);
		if (hasUnlock)
		{
			level--;
		}
		WorldMapData data = WorldMapDataManager.GetData((int)UserModel.currentWorldMap);
		if (level > data.last)
		{
			if (_head != null)
				_head.SetActive(false);
			return;
		}
		else
		{
			if (_head == null)
				_head = ResourceManager.inst.InstantiatePrefab("gui/MyHead", transform);
			else
				_head.SetActive(true);
		}
		_head.transform.Find("movie").Find("headIcon").GetComponent<UISprite>().spriteName = UserModel.head;

		List<Vector3> nodeList = MapPointDataManager.GetPointsByMap((int)UserModel.currentWorldMap);


		int index;
		// After a level-up, the head starts one node back ((level-2)%20, so level 25 gives node
		// 3). The mask blocks input until PlayHeadMove runs 1.5 seconds later.
		if (GameController.isLevelUp && !hasUnlock)
		{
			index = ((level - 1) - 1) % 20;
			mask.SetActive(true);
			Invoke("PlayHeadMove", 1.5f);
		}
		else
		{
			index = (level - 1) % 20;
		}

		// Reparenting to nodeMap puts the head in the same space as the nodeList points, so it
		// scrolls with the nodes; the +50 draws it above its node.
		_head.transform.parent = nodeMap.transform;
		Vector3 pos = new Vector3(nodeList[index].x, nodeList[index].y + 50, nodeList[index].z);
		_head.transform.localPosition = pos;
		_head.transform.localScale = Vector3.one;
	}

	/// <summary>
	/// Maps a level to its pool node with the same (level-1)%20 formula as initHead.
	/// </summary>
	public void ShowHand(int level)
	{
		int index = (level - 1) % 20;
		spotNodes[index].transform.Find("btn_start").GetComponent<SelectMap>().ShowGuideHand(Vector3.zero, 2);
	}
	/// <summary>
	/// Invoked by name from initHead. It plays the head animation, lifts the mask and tweens the
	/// head over 1 second to the current level's node. It returns early, with no tween, when the
	/// next world can be unlocked. For levels 2 and 8 (8 only while connected) it stops there;
	/// otherwise it masks input again and calls ShowNextStart after 1 second.
	/// </summary>
	void PlayHeadMove()
	{
		// The string-based StartCoroutine call must match the method name PlayHeadMovie exactly.
		StartCoroutine("PlayHeadMovie");
		mask.SetActive(false);
		int lv = UserModel.level;
		if (WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1))
		{
			lv--;
			return;
		}
		int index = (lv - 1) % 20;
		List<Vector3> nodeList = MapPointDataManager.GetPointsByMap((int)UserModel.currentWorldMap);
		Vector3 pos = new Vector3(nodeList[index].x, nodeList[index].y + 50, nodeList[index].z);
		TweenPosition.Begin(_head, 1, pos);

		if (UserModel.level == 2 || (UserModel.level == 8 && ClientSocket.inst.Connected))
		{
			return;
		}
		mask.SetActive(true);
		Invoke("ShowNextStart", 1);
	}
	IEnumerator PlayHeadMovie()
	{
		_head.transform.Find("movie").GetComponent<Animator>().Play("movestage");
		yield return true;
	}

	/// <summary>
	/// Lifts the mask, tells listeners to close the guide hand, then starts the current level
	/// through MainController.
	/// </summary>
	public void ShowNextStart()
	{
		mask.SetActive(false);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
		MainController.instObj.StartClick(UserModel.level);
	}
	private void OnMailCountChange(EventBase e)
	{
		// Unboxing requires eventValue to hold an int; any other type throws InvalidCastException.
		int count = (int)e.eventValue;
		Console.print("main get mail list cnt:" + count);
		mail_num.transform.Find("txt").gameObject.GetComponent<UILabel>().text = count + "";
		if (count == 0)
		{
			mailButton.SetActive(false);
		}
		else
		{
			mailButton.SetActive(true);
			mail_num.transform.Find("txt").gameObject.GetComponent<UILabel>().text = count + "";
		}
		// Restacks the side buttons, because showing or hiding the mail button changes which slots
		// are taken.
		initButtonPositon();
	}

	private void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_COUNT_CHANGED, OnMailCountChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, OnPlayerChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.BATTLE_CHANGE, OnBattleChange);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, OnConnectError);

	}

	/// <summary>
	/// Packs the path, cache flag and parameter into an OPEN_PANEL event; whichever listener
	/// handles that event opens the panel.
	/// </summary>
	void showPanel(string path, bool isCache = false, object param = null)
	{
		OpenPanelEvent evt = new OpenPanelEvent();
		evt.eventName = ModuleEvent.OPEN_PANEL;
		evt.path = path;
		evt.isCache = isCache;
		evt.param = param;
		EventDispatcher.Instance().DispatchEvent(evt);
	}

	// 连接错误处理函数
	private void OnConnectError(EventBase evt)
	{
	}

	private void OnStarsClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		// The star-award window is instantiated directly under this object's parent rather than
		// opened through showPanel.
		ResourceManager.inst.InstantiatePrefab("gui/starsaward", transform.parent);
	}

	private void OnBagClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("Bag");
	}

	private void onFriendClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("Friend", false, -1);
	}

	private void onMailClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("Mail");
	}

	private void onShopClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("Shop", false, -1);
	}

	private void onConfigClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("mainmap", true, null);
	}

	private void onLeftClick(GameObject button)
	{
		// Decrements first and then clamps to 1 before rebuilding the map.
		UserModel.currentWorldMap--;
		if ((int)UserModel.currentWorldMap < 1)
		{
			UserModel.currentWorldMap = 1;
		}
		updateMap();
	}

	private void onRightClick(GameObject button)
	{
		// Increments first and then clamps to OpenWorldID before rebuilding the map.
		UserModel.currentWorldMap++;
		int openid = (int)UserModel.OpenWorldID;
		if ((int)UserModel.currentWorldMap > openid)
		{
			UserModel.currentWorldMap = openid;
		}
		updateMap();
	}

	private void onSetClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("main_set");
	}

	private void onAboutClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("about");
	}

	private void onUnlockClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		// Opens the same "mainmap" panel as onConfigClick, but with param true.
		showPanel("mainmap", true, true);
	}

	private void onExpectedClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button");
		showPanel("jingqingqidai");
	}

    private void Update()
    {
        //if mappanel scaled,  update mappanel width
        if (_map && _map.transform.Find("texture").GetComponent<UITexture>().width != scrollView.GetComponent<UITexture>().width)
        {
            // Only the width is copied; the height is left unchanged.
            _map.transform.Find("texture").GetComponent<UITexture>().width = scrollView.GetComponent<UITexture>().width;
        }
    }
}
