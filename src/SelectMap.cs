/*
 * Drives one stage node on a world map. UpdateData works out the stage number from the current
 * world and slot index, then SetNodeState picks the start button sprite from the stage's goal type
 * and SetStar decides the locked or unlocked look, the star count and which highlight animation to
 * play. Level-up flags, the pending stage id and the single current-stage flag are shared static
 * or singleton state, which each node reads and clears as it updates. A guide hand is shown for
 * early stages and hidden by CLOSE_SHOW_HAND events, which are subscribed in Awake and removed in
 * OnDestroy.
 */
using UnityEngine;
using System;

public class SelectMap : MonoBehaviour
{
    /// <summary>
    /// 关数
    /// </summary>
    public int num;
    /// <summary>
    /// 是否已解锁
    /// </summary>
    public GameObject unlocktage;
	public GameObject mapLight;

    /// <summary>
    /// Local offsets for up to three star icons; SetStar fills only the first star_cnt entries
    /// before they are used.
    /// </summary>
    private Vector3[] pos = new Vector3[3];

    private int star_cnt = 1;   //星星个数
	private GameObject _hand;
	private GameObject txt_level;

	private Animator _animator;
    /// <summary>
    /// Everything stays hidden until UpdateData runs; the parent needs a child named "level" and an
    /// Animator component.
    /// </summary>
    void Awake ()
	{
		unlocktage.SetActive (false);
		mapLight.SetActive(false);
        gameObject.SetActive (false);
        txt_level = transform.parent.Find ("level").gameObject;
        txt_level.SetActive (false);
        _animator = transform.parent.GetComponent<Animator> ();
		_animator.enabled = false;

		EventDispatcher.Instance().addEventListener(ModuleEvent.CHECK_SHOW_HAND, OnCheckShowHand);
        EventDispatcher.Instance().addEventListener(ModuleEvent.CLOSE_SHOW_HAND, OnCloseShowHand);
    }
    // Use this for initialization
    void Start ()
	{
	
	}	
    /// <summary>
    /// 更新次UI的数据
    /// </summary>
    /// <param name="index"></param>
    public void UpdateData (int index)
	{
		// Each world holds 20 stages: world 2 with index 4 gives (2-1)*20+4+1 = 25.
		num = (int)(UserModel.currentWorldMap - 1) * 20 + index + 1;

        txt_level.GetComponent<UILabel>().text = num + "";
		mapLight.SetActive (false);
		_animator.enabled = false;
        SetNodeState();
        SetStar ();
	}
    private void SetNodeState()
    {
        object[] objs = MainController.getMapGoalByType.Call(num);
        // Falls back to goal type 1 when the lookup returns nothing; the type picks the sprite
        // name, so type 2 gives "stage2".
        int goalType = 1;//默认步数限制
        if (objs != null && objs.Length>0)
        {
            goalType = Convert.ToInt32(objs[0]);
        }
        transform.parent.Find("btn_start").Find("Background").GetComponent<UISprite>().spriteName = "stage" + goalType;
    }
    private void SetStar ()
	{
        //当前的设置为解锁
        if (num <= (int) UserModel.level)
		{
			unlocktage.SetActive (false);
			gameObject.SetActive (true);
            Battle battle = BattleManager.GetBattleByLevel(MainController.getMapIDByLevel(num));
			star_cnt = battle == null ? 0 : (int)battle.star;
            // Stage just reached after a level-up: stars start empty, "stagechage" plays and the
            // current-stage highlight follows after 1.2 s. Clearing isLevelUp and setting
            // hasNowStage lets this run once, and for only one node.
            if(GameController.isLevelUp && num == (int)UserModel.level && !LogicController.instObj.hasNowStage)
            {
				MusicManager.instObj.PlaySound ("sound/getstar", true);
                star_cnt = 0;
				_animator.enabled = true;
				_animator.Play ("stagechage",0,0);
				Invoke("playNowstageMovie",1.2f);

				GameController.isLevelUp = false;
				LogicController.instObj.hasNowStage = true;
			}
            //new World Show
            else if(GameController.isLevelUp && WorldUnlock.GetMoreSceneID == num 
				&& WorldMapDataManager.GetWorldMapByLevel((int)UserModel.level) != (int)UserModel.currentWorldMap
				&& !LogicController.instObj.hasNowStage)
			{
				_animator.enabled = true;
				playNowstageMovie ();
				LogicController.instObj.hasNowStage = true;
				WorldUnlock.GetMoreSceneID = 0;
				LogicController.instObj.mask.SetActive (true);
				Invoke("ShowNextStart",0.2f);
			}
			else if(!GameController.isLevelUp && WorldUnlock.GetMoreSceneID == num 
				&& WorldMapDataManager.GetWorldMapByLevel(WorldUnlock.GetMoreSceneID) == (int)UserModel.currentWorldMap
				&& !LogicController.instObj.hasNowStage)
			{
				_animator.enabled = true;
				playNowstageMovie ();
				LogicController.instObj.hasNowStage = true;
				WorldUnlock.GetMoreSceneID = 0;
				LogicController.instObj.mask.SetActive (true);
				Invoke("ShowNextStart",0.2f);
			}
            else if (num == (int)UserModel.level && num != (int)UserModel.MAX_STAGE_NUM && !LogicController.instObj.hasNowStage)
            {
				playNowstageMovie ();
				LogicController.instObj.hasNowStage = true;
			}
			txt_level.SetActive (true);

        }
        else 
        {
            // Locked stage: no stars, node and number hidden, lock icon shown.
            star_cnt = 0;
            gameObject.SetActive(false);
            txt_level.SetActive(false);
			unlocktage.SetActive (true);
		}

		// Guide hand for the current stage among the first six.
		if (num == (int)UserModel.level && num <= 6) {
			ShowGuideHand (Vector3.one);
		}

		// Fills positions only for stars that will show; 2 stars fill pos[0] and pos[1].
		if (star_cnt == 1) {
			pos[0] = new Vector3(-23, -6, 0);
		} else if (star_cnt == 2) {
			pos[0] = new Vector3(-23, -6, 0);
			pos[1] = new Vector3(0, -10, 0);
		} else if (star_cnt == 3) {
			pos[0] = new Vector3(-23, -6, 0);
			pos[1] = new Vector3(0, -10, 0);
			pos[2] = new Vector3(24, -6, 0);
		}
        Transform tran_parent = transform.parent;
        for (int i = 0; i < 3; i++)
        {
            GameObject star = tran_parent.Find("star" + i).gameObject;
			if (i < star_cnt) {
				// Stage cleared just before the new level, during a level-up: a star effect is
				// spawned 12 units below the slot instead of the static star.
				if(num == (int)UserModel.level-1 && GameController.isLevelUp)
				{
					GameObject effect = ResourceManager.inst.InstantiatePrefab("effect/stagestar", star.transform.parent, null);
					effect.transform.localPosition = new Vector3(pos[i].x,pos[i].y-12);
					star.SetActive (false);
				}
				else
				{
					star.SetActive (true);
					star.transform.localPosition = pos[i];
				}
			} else {
				star.SetActive(false);
			}
        }
    }
	public void ShowNextStart()
	{
		// Removes the mask set before the Invoke, closes guide hands, then starts this stage.
		LogicController.instObj.mask.SetActive (false);
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
		MainController.instObj.StartClick(num);
	}
	void OnCheckShowHand(EventBase e)
	{
		if (num == (int)UserModel.level && num <= 6) {
			ShowGuideHand (Vector3.one);
		}
	}
	void OnCloseShowHand(EventBase e)
	{
		if (_hand != null) 
		{
			_hand.SetActive (false);
		}
	}
	public void ShowGuideHand(Vector3 handScale,float time = 0)
	{
		// The hand prefab is created once and reused, placed at (+30, -20) from the node; a
		// nonzero time hides it after that many seconds.
		if (_hand == null) {
			_hand = ResourceManager.inst.InstantiatePrefab("gui/arrow",gameObject.transform.parent,null);
		}
		_hand.SetActive (true);
		_hand.transform.parent = gameObject.transform.parent;
		_hand.transform.localPosition = new Vector3 (gameObject.transform.localPosition.x+30 , gameObject.transform.localPosition.y-20);
		_hand.transform.localScale = handScale;
		if(time != 0)
		{
			Invoke ("HideHand",time);
		}
	}
	void HideHand()
	{
		if(_hand != null)
		{
			_hand.SetActive(false);
		}
	}

	void playNowstageMovie ()
	{
		_animator.enabled = true;
		mapLight.SetActive(true);
		_animator.Play ("nowstage",0,0);
	}

    /// <summary>
    /// Clicks do nothing without a MainController or on a locked stage.
    /// </summary>
    void OnClick()
    {
        if (MainController.instObj == null)
        {
            return;
        }
        if (num > (int)UserModel.level)
        {
            return;
        }
		EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND, null);
        MainController.instObj.StartClick(num);
    }

    void Update()
    {
       
    }

    void OnDestroy()
    {
        // Removes the handlers added in Awake so the dispatcher keeps no reference to a destroyed
        // node.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.CHECK_SHOW_HAND, OnCheckShowHand);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.CLOSE_SHOW_HAND, OnCloseShowHand);
    }
}
