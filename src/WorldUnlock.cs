/*
 * Drives the panel for unlocking the next world, either free once the player has enough stars or
 * three helping friends, or by payment. Start fills in the star count and bar and disables the
 * get-more-stars button when no more stars can be earned. It also sets the paid price label, wires
 * button handlers and asks WorldUnlockModel for helping friends. The reply event reruns Init,
 * which swaps which unlock button is clickable and refreshes the friend heads. Each unlock route
 * writes the next world id to SQLite with its own status and closes the panel.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;
using common;
using common.Common_Base;

public class WorldUnlock : MonoBehaviour {
    public  GameObject hand;
    public GameObject btn_close;
    public GameObject btn_unlock;
    public GameObject btn_getMoreStar;
    public GameObject btn_moneyUnlock;
    public GameObject[] heads;
    public GameObject txt_needStar;
    public GameObject txt_star;
    public GameObject star_bar;
    private float _starPer;
    public static int GetMoreSceneID= 0;
	// Use this for initialization
	void Start () {

        WorldMapData data =WorldMapDataManager.GetData(UserModel.OpenWorldID);
        int all = WorldMapDataManager.GetAllGetStar();
        int need = data.unlockstar;
        // Stars available so far at three per level below the current one: level 5 allows 12.
        int maxStars= (UserModel.level - 1)*3;
        txt_needStar.GetComponent<UILabel>().text = "获得" + need + "颗星星";
        txt_star.GetComponent<UILabel>().text = all + "/" + need;
        float width = star_bar.GetComponent<UISprite>().width;
        // Fill fraction clamped to 1: 6 of 12 stars at width 200 puts the bar at x -100, hiding
        // its right half.
        _starPer = (float)all / (float)need;
        _starPer = _starPer > 1 ? 1 : _starPer;
        Vector3 pos = new Vector3(width * _starPer - width, star_bar.transform.localPosition.y, 0);
        star_bar.transform.localPosition = pos;

        if (all >= maxStars)
        {
            // Greying the sprite and removing the collider stops clicks, since NGUI delivers
            // clicks only to objects with a collider.
            btn_getMoreStar.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            BoxCollider c = btn_getMoreStar.GetComponent<BoxCollider>();
            Destroy(c);
        }

        Init();

        string id = PayTable.inst.lookupID(PayManager.PAY_UNLOCK_FIRST);
        // The cheaper first-purchase label shows until rmbPay records an unlock purchase.
        if (!UserModel.isForeverRmbPay("unlock"))
        {
            btn_moneyUnlock.transform.Find("Label 1").GetComponent<UILabel>().text= "1￥";
        }
        else
        {
            btn_moneyUnlock.transform.Find("Label 1").GetComponent<UILabel>().text = "6￥";
        }
        UIEventListener.Get(btn_close).onClick = OnCloseClick;
        UIEventListener.Get(btn_unlock).onClick = OnUnlockClick;
        UIEventListener.Get(btn_getMoreStar).onClick = OnGetStarClick;
        UIEventListener.Get(btn_moneyUnlock).onClick = OnMoneyUnlockClick;
        // The listener is removed in OnDestroy; the request below names the world after the open
        // one.
        EventDispatcher.Instance().addEventListener(ModuleEvent.GET_HELP_FRIENDS, OnHelpFriendsReciever);
        WorldUnlockModel.GetHelpFriends(UserModel.OpenWorldID + 1);
	}
    void OnHelpFriendsReciever(EventBase e)
    {
        Init();
    }
    void Init()
    {
        // Either condition makes the free unlock clickable and the paid one not; otherwise the
        // reverse.
        if (_starPer >= 1 || WorldUnlockModel.friends.Count>=3)
        {
            hand.SetActive(true);
            btn_unlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big4";
            // A new collider sized to the sprite makes the button clickable again.
            BoxCollider c= btn_unlock.AddComponent<BoxCollider>();
            c.size = btn_unlock.transform.Find("b2").GetComponent<UISprite>().localSize;
            btn_unlock.GetComponent<Animator>().enabled = true;
            btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            BoxCollider bc = btn_moneyUnlock.GetComponent<BoxCollider>();
            Destroy(bc);
        }
        else
        {
            hand.SetActive(false);
            btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big4";
            BoxCollider c = btn_moneyUnlock.AddComponent<BoxCollider>();
            c.size = btn_moneyUnlock.transform.Find("b2").GetComponent<UISprite>().localSize;

            btn_unlock.transform.Find("b2").GetComponent<UISprite>().spriteName = "button_big5";
            btn_unlock.GetComponent<Animator>().enabled = false;
            BoxCollider bc = btn_unlock.GetComponent<BoxCollider>();
            Destroy(bc);
        }
        InitHeads();
    }
    void InitHeads()
    {
        for (int i = 0; i < heads.Length; i++)
        {
            // Filled slots show a friend's head and name and take no clicks; empty slots open the
            // help flow.
            if (i < WorldUnlockModel.friends.Count)
            {
                heads[i].transform.Find("headIcon").gameObject.SetActive(true);
                heads[i].transform.Find("headIcon").GetComponent<UISprite>().spriteName 
                    = WorldUnlockModel.friends[i].head;
                heads[i].transform.Find("txt_name").GetComponent<UILabel>().text
                    = WorldUnlockModel.friends[i].nickname;
                UIEventListener.Get(heads[i]).onClick= null;
            }
            else
            {
                heads[i].transform.Find("headIcon").gameObject.SetActive(false);
                heads[i].transform.Find("txt_name").GetComponent<UILabel>().text = string.Empty;
                UIEventListener.Get(heads[i]).onClick = onHeadClick;
            }
        }
    }
    void onHeadClick(GameObject btn)
    {
        UIRoot ui = GameObject.FindObjectOfType<UIRoot>();
        List<Friend> notHelp = FriendManager.GetNotHelpFriends();
        // With friends still able to help, the help panel opens over this one; otherwise the
        // request panel replaces it.
        if (notHelp.Count > 0)
        {
            ResourceManager.inst.InstantiatePrefab("gui/helpunlock", ui.transform);
        }
        else
        {
            ResourceManager.inst.InstantiatePrefab("gui/requestHelp", ui.transform);
            Destroy(this.gameObject);
        }
    }
    void OnGetStarClick(GameObject btn)
    {
        int minStar=1000;
        // Picks the world up to the open one with the fewest stars, keeping the earliest on ties;
        // if every world has 1000 or more, currentWorldMap stays as it was.
        for (int i = 1; i <= UserModel.OpenWorldID; i++)
        {
            int stars = WorldMapDataManager.GetStarByWorldMap(i);
            if (stars < minStar)
            {
                minStar = stars;
                UserModel.currentWorldMap = i;
            }
        }
        GetMoreSceneID= WorldMapDataManager.GetLessStarLevel(UserModel.currentWorldMap);
        // The chosen level is handed to GameController before the main logic panel opens.
        GameController.SceneID = GetMoreSceneID;
        OpenPanelEvent pe = new OpenPanelEvent();
        pe.eventName = ModuleEvent.OPEN_PANEL;
        pe.path = "main_logic";
        pe.isCache = true;
        EventDispatcher.Instance().DispatchEvent(pe);
        Destroy(this.gameObject);
    }
    void OnMoneyUnlockClick(GameObject btn)
    {
        // Subscribed before paying so the result is caught; OnPayResult unsubscribes after one
        // result.
        EventDispatcher.Instance().addEventListener(ModuleEvent.PAY_RESULT,
            OnPayResult);
        string payID = PayTable.inst.lookupID(PayManager.PAY_UNLOCK_FIRST);
        if(!UserModel.isForeverRmbPay("unlock"))
        {
             PayManager.pay(payID,
           PayTable.inst.lookupDes(PayManager.PAY_UNLOCK_FIRST));
        }
        else
        {
            PayManager.pay(PayTable.inst.lookupID(PayManager.PAY_UNLOCK),
          PayTable.inst.lookupDes(PayManager.PAY_UNLOCK));
        }
    }
    void OnPayResult(EventBase e)
    {
        // Removed on any result, so a failed payment needs a new click, which subscribes again.
        EventDispatcher.Instance().removeEventListener(ModuleEvent.PAY_RESULT,
            OnPayResult);
        PayResult result = (PayResult)e.eventValue;
        if (result.type == PayResult.PAY_SUCCESS)
        {
            // Status 3 marks a paid unlock, beside 1 and 2 written by OnUnlockClick.
            SqliteManager.Instance.UpdateOpenWorldID(UserModel.OpenWorldID + 1, 3);
            if (!UserModel.isForeverRmbPay("unlock"))
            {
                // Recording unlock in rmbPay switches later purchases to the PAY_UNLOCK price; a
                // null parse starts a new empty object.
                LitJson.JSONNode rmbPayNode= LitJson.JSONNode.Parse(UserModel.rmbPay);
                if (rmbPayNode== null)
                    rmbPayNode = LitJson.JSONNode.Parse("{}");
                rmbPayNode.Add("unlock","1");
                SqliteManager.Instance.UpdateRmbPayInfo(rmbPayNode.ToString());
            }
            Destroy(this.gameObject);
        }
    }
    void OnUnlockClick(GameObject btn)
    {
        int status;
        // Status 1 when three or more friends helped, 2 otherwise.
        if (WorldUnlockModel.friends.Count >= 3)
        {
            status = 1;
        }else
        {
            status = 2;
        }
        SqliteManager.Instance.UpdateOpenWorldID(UserModel.OpenWorldID + 1,status);
        Destroy(this.gameObject);
    }
    void OnCloseClick(GameObject btn)
    {
        Destroy(this.gameObject);
    }

    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.GET_HELP_FRIENDS, OnHelpFriendsReciever);
    }
	// Update is called once per frame
	void Update () {
	
	}
}
