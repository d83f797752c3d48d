/*
 * Shows the worlds as a horizontal paged list. Each time the panel is enabled, it rebuilds one
 * item per WorldMapData at the end of the frame, marks worlds past UserModel.OpenWorldID as
 * locked, and centres on a world that can be unlocked or else on the current one.
 * UserModel.currentWorldMap is 1-based and is the shared selection that the arrows, scroll stops
 * and initMap all update; after each update the arrows and the star label are refreshed.
 * OnStartClick opens main_logic through OPEN_PANEL for an open world, or the mapunlock panel for
 * the next one.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MainWorldController : MonoBehaviour
{
	public GameObject pagePanel;

	public GameObject pageGrid;

	public GameObject scrollView;

	public GameObject starLabel;

	public GameObject leftButton;

	public GameObject rightButton;

	public GameObject configButton;

	/// <summary>
	/// Holds the world selected when the panel was last enabled. OnConfigClick checks this value
	/// rather than currentWorldMap, so arrow presses after enabling do not change what it opens.
	/// </summary>
	private int currMap;

	private List<WorldMapData> maps;

	private List<GameObject> mapItems = new List<GameObject>();

	private void Start()
	{
		UIEventListener.Get(this.scrollView).onClick = new UIEventListener.VoidDelegate(this.OnStartClick);
		UIEventListener.Get(this.leftButton).onClick = new UIEventListener.VoidDelegate(this.OnLeftClick);
		UIEventListener.Get(this.rightButton).onClick = new UIEventListener.VoidDelegate(this.OnRightClick);
		UIEventListener.Get(this.configButton).onClick = new UIEventListener.VoidDelegate(this.OnConfigClick);
		this.pagePanel.GetComponent<UIScrollView>().onMomentumMove = new UIScrollView.OnDragNotification(this.moveScrollView);
		this.pagePanel.GetComponent<UIScrollView>().onStoppedMoving = new UIScrollView.OnDragNotification(this.moveScrollView);
		EventDispatcher.Instance().addEventListener(ModuleEvent.ON_WORLD_OPEN, new EventDispatcher.EventCallback(this.OnWorldOpen));
	}

	private void OnEnable()
	{
		this.currMap = (int)UserModel.currentWorldMap;
		this.updateMap();
	}

	private void OnDisable()
	{
	}

	private void OnLeftClick(GameObject button)
	{
		// currentWorldMap is clamped to 1..maps.Count, and mapItems is 0-based, so world n is
		// mapItems[n - 1].
		UserModel.currentWorldMap -= 1;
		if ((int)UserModel.currentWorldMap < 1)
		{
			UserModel.currentWorldMap = 1;
		}
		this.OnChangeMap();
	}

	private void OnRightClick(GameObject button)
	{
		UserModel.currentWorldMap += 1;
		if ((int)UserModel.currentWorldMap > this.maps.Count)
		{
			UserModel.currentWorldMap = this.maps.Count;
		}
		this.OnChangeMap();
	}

	private void OnChangeMap()
	{
		this.leftButton.SetActive((int)UserModel.currentWorldMap != 1);
		this.rightButton.SetActive((int)UserModel.currentWorldMap < this.maps.Count);
		this.pageGrid.GetComponent<UICenterOnChild>().CenterOn(this.mapItems[(int)UserModel.currentWorldMap - 1].transform);
		WorldMapData data = WorldMapDataManager.GetData((int)UserModel.currentWorldMap);
		// The label shows earned stars over three per level; a world with first 1 and last 20
		// shows, for example, 12/60.
		this.starLabel.GetComponent<UILabel>().text = string.Concat(new object[]
		{
			WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap),
			"/",
			(data.last - data.first + 1) * 3
		});
	}

	private void OnConfigClick(GameObject button)
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		if (this.currMap <= (int)UserModel.OpenWorldID)
		{
			UserModel.currentWorldMap = this.currMap;
			OpenPanelEvent openPanelEvent = new OpenPanelEvent();
			openPanelEvent.eventName = "open_panel";
			openPanelEvent.path = "main_logic";
			openPanelEvent.isCache = true;
			EventDispatcher.Instance().DispatchEvent(openPanelEvent);
		}
	}

	private void updateMap()
	{
		base.StartCoroutine(this.delayUpdateMap());
	}

	private IEnumerator delayUpdateMap()
	{
		yield return new WaitForEndOfFrame();
		this.initMap();
		yield break;
	}

	private void OnWorldOpen(EventBase e)
	{
		// Reveals the item for the world just opened: OpenWorldID 3 uses mapItems[2], hides its
		// mask and plays maplock2 on its unlockmap child.
		GameObject mapItem = this.mapItems[(int)UserModel.OpenWorldID - 1];
		mapItem.transform.Find("caimask").gameObject.SetActive(false);
		mapItem.transform.Find("panel").Find("unlockmap").gameObject.SetActive(true);
		mapItem.transform.Find("panel").Find("unlockmap").GetComponent<Animator>().Play("maplock2");
	}

	private void initMap()
	{
		this.maps = WorldMapDataManager.GetMaps();
		int childCount = this.pageGrid.transform.childCount;
		// DestroyImmediate removes the child at once, so each pass takes index 0 again. The count
		// is fixed beforehand because childCount shrinks as the loop runs.
		for (int i = 0; i < childCount; i++)
		{
			UnityEngine.Object.DestroyImmediate(this.pageGrid.transform.GetChild(0).gameObject);
		}
		this.mapItems.Clear();
		for (int j = 0; j < this.maps.Count; j++)
		{
			GameObject mapItem = ResourceManager.inst.InstantiatePrefab("gui/checkpoint01", this.pageGrid.transform, null);
			mapItem.transform.Find("cai").GetComponent<UISprite>().spriteName = this.maps[j].food;
			mapItem.transform.Find("place").GetComponent<UILabel>().text = this.maps[j].name;
			// Items at index j >= OpenWorldID are locked. With OpenWorldID 2, worlds 1 and 2 are
			// open, and world 3 onward shows caimask and unlockmap.
			mapItem.transform.Find("caimask").gameObject.SetActive((int)UserModel.OpenWorldID <= j);
			mapItem.transform.Find("caimask").GetComponent<UISprite>().spriteName = this.maps[j].food;
			mapItem.transform.Find("panel").Find("unlockmap").gameObject.SetActive((int)UserModel.OpenWorldID <= j);
			// The hand hint appears only on the second world, and only while that world can be
			// unlocked.
			if (j == 1 && WorldMapDataManager.CanUnlock(j + 1))
			{
				mapItem.transform.Find("hand").gameObject.SetActive(true);
			}
			else
			{
				mapItem.transform.Find("hand").gameObject.SetActive(false);
			}
			this.mapItems.Add(mapItem);
		}
		this.pageGrid.GetComponent<UIGrid>().Reposition();
		// When the next world can be unlocked, mapItems[OpenWorldID] is that world and it becomes
		// the selection. The isShowWorldUnlock flag is then cleared, and a true AppParams param
		// starts the unlock right away.
		if (WorldMapDataManager.CanUnlock((int)UserModel.OpenWorldID + 1))
		{
			if (GameController.isShowWorldUnlock)
			{
				GameController.isShowWorldUnlock = false;
			}
			this.pageGrid.GetComponent<UICenterOnChild>().CenterOn(this.mapItems[(int)UserModel.OpenWorldID].transform);
			UserModel.currentWorldMap = (int)UserModel.OpenWorldID + 1;
			object param = base.GetComponent<AppParams>().param;
			if (param != null && (bool)param)
			{
				this.OnStartClick(null);
			}
		}
		else
		{
			this.pageGrid.GetComponent<UICenterOnChild>().CenterOn(this.mapItems[(int)UserModel.currentWorldMap - 1].transform);
		}
		this.leftButton.SetActive((int)UserModel.currentWorldMap != 1);
		this.rightButton.SetActive((int)UserModel.currentWorldMap < this.maps.Count);
		WorldMapData data = WorldMapDataManager.GetData((int)UserModel.currentWorldMap);
		this.starLabel.GetComponent<UILabel>().text = string.Concat(new object[]
		{
			WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap),
			"/",
			(data.last - data.first + 1) * 3
		});
	}

	private void MoveToUnlockWorld()
	{
		this.pageGrid.GetComponent<UICenterOnChild>().CenterOn(this.mapItems[(int)UserModel.OpenWorldID].transform);
	}

	public void OnSetClick()
	{
		OpenPanelEvent openPanelEvent = new OpenPanelEvent();
		openPanelEvent.eventName = "open_panel";
		openPanelEvent.path = "main_set";
		EventDispatcher.Instance().DispatchEvent(openPanelEvent);
	}

	public void OnStartClick(GameObject scroll = null)
	{
		MusicManager.instObj.PlaySound("sound/button", true);
		// A selection beyond the open worlds tries to unlock. The mapunlock panel goes under the
		// UIRoot and the hand hint is hidden; if the world can't be unlocked yet, notice 15 is
		// shown instead.
		if ((int)UserModel.OpenWorldID < (int)UserModel.currentWorldMap)
		{
			if (WorldMapDataManager.CanUnlock((int)UserModel.currentWorldMap))
			{
				UIRoot uIRoot = UnityEngine.Object.FindObjectOfType<UIRoot>();
				ResourceManager.inst.InstantiatePrefab("gui/mapunlock", uIRoot.transform, null);
				this.mapItems[(int)UserModel.currentWorldMap - 1].transform.Find("hand").gameObject.SetActive(false);
			}
			else
			{
				PopManager.showNotice(15);
			}
		}
		else
		{
			// For an open world, main_logic is requested with isCache, and MainController.showMain
			// shows it while hiding this map.
			OpenPanelEvent openPanelEvent = new OpenPanelEvent();
			openPanelEvent.eventName = "open_panel";
			openPanelEvent.path = "main_logic";
			openPanelEvent.isCache = true;
			EventDispatcher.Instance().DispatchEvent(openPanelEvent);
		}
	}

	private void moveScrollView()
	{
		// Runs when scrolling moves by momentum or stops. If the selected world's picture has left
		// the panel, the first child whose picture is visible becomes the selection; for example,
		// dragging from world 1 to world 2 finds index 1, so world 2 is selected.
		UISprite picture = this.pageGrid.transform.GetChild((int)UserModel.currentWorldMap - 1).Find("cai").GetComponent<UISprite>();
		if (!this.pagePanel.GetComponent<UIPanel>().IsVisible(picture))
		{
			for (int i = 0; i < this.pageGrid.transform.childCount; i++)
			{
				picture = this.pageGrid.transform.GetChild(i).Find("cai").GetComponent<UISprite>();
				if (this.pagePanel.GetComponent<UIPanel>().IsVisible(picture))
				{
					UserModel.currentWorldMap = i + 1;
					break;
				}
			}
		}
		this.leftButton.SetActive((int)UserModel.currentWorldMap != 1);
		this.rightButton.SetActive((int)UserModel.currentWorldMap < this.maps.Count);
		WorldMapData data = WorldMapDataManager.GetData((int)UserModel.currentWorldMap);
		this.starLabel.GetComponent<UILabel>().text = string.Concat(new object[]
		{
			WorldMapDataManager.GetStarByWorldMap((int)UserModel.currentWorldMap),
			"/",
			(data.last - data.first + 1) * 3
		});
	}

	private void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.ON_WORLD_OPEN, new EventDispatcher.EventCallback(this.OnWorldOpen));
	}

	private void Update()
	{
	}
}
