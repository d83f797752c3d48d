/*
 * Drives a three-tab mail panel. A copy of MailModel.list is split by type / 10 into friend (1),
 * gift (2) and help (3) categories. The selected category is rebuilt as rows of prefab items, and
 * each tab gets a badge with its count of unread mail. Start registers for the list, operate and
 * disconnect events and asks MailModel for the list, preferring its cache; the list event then
 * selects a tab and redraws. Row and bulk buttons send operations through MailModel. The operate
 * reply updates statuses in the local copy, applies friend gift counters for types 20 and 21, and
 * redraws the current tab.
 */
using UnityEngine;
using System.Collections.Generic;
using common.Common_Base;
using CMD_RES_106;
using Assets.Scripts.cmd;

public class Mail : MonoBehaviour
{
    /// <summary>
    /// Private copy of MailModel.list, taken on each list event. MailModel removes operated mails
    /// from its own list, but this copy keeps them, so their rows can switch to the agreed or
    /// ignored label after the reply.
    /// </summary>
    private List<RoleMailInfo> list = new List<RoleMailInfo>();

	/// <summary>
	/// Index of the shown tab: 0 friend, 1 gift, 2 help, or -1 before any tab is drawn. Bulk
	/// operations send selectedIndex + 1 as the mail category, so the gift tab (1) sends category
	/// 2.
	/// </summary>
	public int selectedIndex = -1;
	private int operate;
    private List<RoleMailInfo> friendList;
    private List<RoleMailInfo> giftList;
    private List<RoleMailInfo> helpList;

    public GameObject noFriendRequestPanel;
    public GameObject friendRequestPanel;
    public GameObject hasGiftPanel;
    public GameObject noGiftPanel;
    public GameObject hasHelpPanel;
    public GameObject noHelpPanel;
    public GameObject btn_agreeAll;
    public GameObject btn_ignoreAll;
    public GameObject btn_addFriend;
	public GameObject btn_addFriendGiftPanel;
	public GameObject btn_getEnergy;
    public GameObject[] tabs;
    public GameObject content1;
    public GameObject content2;
    public GameObject content3;
    public GameObject[] txts;

	private static UIEventListener.VoidDelegate du;

	// Use this for initialization
	void Start () {
        // These three listeners are removed in closeFun, or in OnDestroy when the panel goes any
        // other way.
        EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED,new EventDispatcher.EventCallback(OnConnectError));
        EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_LIST, new EventDispatcher.EventCallback(OnMailListReciever));
		EventDispatcher.Instance().addEventListener(ModuleEvent.MAIL_OPERATE, new EventDispatcher.EventCallback(OnMailOperateReciever));
        // Passing false lets MailModel answer from its cached list when it has one. With no cache
        // it still asks the server, and either way the answer arrives through OnMailListReciever.
        MailModel.getMailList(false);
	}

	/// <summary>
	/// Shows a notice only when the lost request was a mail operation. A failed list request is
	/// handled by MailModel, which falls back to the local database.
	/// </summary>
	private void OnConnectError(EventBase e){
		int cmdID = (int)e.eventValue;
		if(cmdID == CommandID.MAIL_OPERATE)
		{
			PopManager.showNotice (9);
		}
	}

	/// <summary>
	/// Awake runs before Start, so the button handlers are in place before any list arrives.
	/// Resetting selectedIndex to -1 makes the first tabChange always count as a change.
	/// </summary>
	private void Awake()
    {
        selectedIndex = -1;
		// Bulk agree and ignore send codes 3 and 4 for the whole category of the current tab
		// instead of single mail ids. The per-row buttons use the same codes.
		UIEventListener.Get(btn_agreeAll).onClick = delegate(GameObject button) {
			MainController.instObj.StartUploadData(StringTable.inst.getString(20));
            operate = 3;
            MailModel.OperateAllMail(operate,selectedIndex + 1);
        };
		UIEventListener.Get(btn_ignoreAll).onClick = delegate(GameObject button) {
			MainController.instObj.StartUploadData(StringTable.inst.getString(20));
            operate = 4;
            MailModel.OperateAllMail(operate,selectedIndex + 1);
        };

		// Both add-friend buttons close this panel first, then ask for the Friend panel through
		// OPEN_PANEL with param 1.
		UIEventListener.Get(btn_addFriend).onClick =  delegate (GameObject button) {
            closeFun();
            showFriend();
        };
		UIEventListener.Get(btn_addFriendGiftPanel).onClick =  delegate (GameObject button) {
            closeFun();
            showFriend();
        };

		UIEventListener.Get(btn_getEnergy).onClick = delegate(GameObject button) {
			// Looks up the scene's UIRoot at click time and parents the requestEnergy prefab under
			// it, outside this panel's own hierarchy.
			UIRoot root = FindObjectOfType<UIRoot>();
			ResourceManager.inst.InstantiatePrefab("gui/requestEnergy",root.transform);
		};
    }

    void showFriend()
    {
        OpenPanelEvent evt = new OpenPanelEvent();
        evt.eventName = ModuleEvent.OPEN_PANEL;
        evt.path = "Friend";
        evt.param = 1;
        EventDispatcher.Instance().DispatchEvent<OpenPanelEvent>(evt);
    }


    private void OnMailListReciever(EventBase e)
    {
         // ToArray copies the list, so later removals from MailModel.list leave this one intact.
         // The RoleMailInfo objects themselves are shared between both lists.
         list = new List<RoleMailInfo>(MailModel.list.ToArray());
         // Jumps to the tab of the last mail in the list, not the current tab, and redraws it even
         // when that tab is already selected.
         selectedIndex = -1;
         changeTab(GetSelectIndex());
    }

    /// <summary>
    /// Turns on the toggle of tab _index, then lets tabChange read back all toggle states to decide
    /// what to draw.
    /// </summary>
    public void changeTab(int _index)
    {
        tabs[_index].GetComponent<UIToggle>().value = true;
        tabChange();
    }

    /// <summary>
    /// Derives the selected tab from whichever toggle is on, hiding that tab's SlicedSprite and
    /// showing it on the others. If no toggle is on, index keeps the old value and nothing is
    /// redrawn; if several are on, the last one wins. The panel is rebuilt only when the index
    /// actually changes.
    /// </summary>
    public void tabChange()
    {
        int index = selectedIndex;
        for (int i = 0; i < 3; i++)
        {
            GameObject m = tabs[i];
            if (m.GetComponent<UIToggle>().value)
            {
                m.transform.Find("SlicedSprite").gameObject.SetActive(false);
                index = i;
            }
            else
            {
                m.transform.Find("SlicedSprite").gameObject.SetActive(true);
            }
        }
        if (selectedIndex != index)
        {
            selectedIndex = index;
            UpdatePanel();
        }
    }

    /// <summary>
    /// Refreshes the three unread badges from the local list, then rebuilds the current tab and
    /// sets the bulk buttons. On the friend tab only ignore-all can appear, because
    /// UpdateFriendPanel hides agree-all. On the gift and help tabs both buttons appear only while
    /// that category has unread mail. Any selectedIndex other than 0 or 1 falls through to the help
    /// tab.
    /// </summary>
    private void UpdatePanel()
    {
        int friendUnReadCnt = GetUnreadCntByType(1);
        int giftUnReadCnt = GetUnreadCntByType(2);
        int helpUnReadCnt = GetUnreadCntByType(3);

        // Each badge shows its count as text and is hidden at zero. For example, two unread gift
        // mails show txts[1] with the text 2.
        if (friendUnReadCnt > 0)
        {
            txts[0].SetActive(true);
            txts[0].transform.Find("txt").gameObject.GetComponent<UILabel>().text = friendUnReadCnt + "";
        }
        else 
        {
            txts[0].SetActive(false);
        }
        if (giftUnReadCnt > 0)
        {
            txts[1].SetActive(true);
            txts[1].transform.Find("txt").gameObject.GetComponent<UILabel>().text = giftUnReadCnt + "";
        }
        else
        {
            txts[1].SetActive(false);
        }
        if (helpUnReadCnt > 0)
        {
            txts[2].SetActive(true);
            txts[2].transform.Find("txt").gameObject.GetComponent<UILabel>().text = helpUnReadCnt + "";
        }
        else
        {
            txts[2].SetActive(false);
        }

        if (selectedIndex == 0)
        {
            UpdateFriendPanel();
            if (friendUnReadCnt > 0)
            {
                btn_ignoreAll.SetActive(true);
            }
            else
            {
                btn_ignoreAll.SetActive(false);
            }
        }
        else if (selectedIndex == 1)
        {
            UpdateGiftPanel();
            if (giftUnReadCnt > 0)
            {
                btn_agreeAll.SetActive(true);
                btn_ignoreAll.SetActive(true);
            }
            else
            {
                btn_agreeAll.SetActive(false);
                btn_ignoreAll.SetActive(false);
            }
        }
        else
        {
            UpdateHelpPanel();
            if (helpUnReadCnt > 0)
            {
                btn_agreeAll.SetActive(true);
                btn_ignoreAll.SetActive(true);
            }
            else
            {
                btn_agreeAll.SetActive(false);
                btn_ignoreAll.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Rebuilds the friend-request rows from category 1 mails. Both panels are hidden first and
    /// exactly one is shown again, depending on whether the list is empty.
    /// </summary>
    private void UpdateFriendPanel()
    {
        friendList = GetListByType(1);
        btn_agreeAll.SetActive(false);
        friendRequestPanel.SetActive(false);
        noFriendRequestPanel.SetActive(false);
        if (friendList.Count == 0)
        {
            noFriendRequestPanel.SetActive(true);
        }
        else
        {
            friendRequestPanel.SetActive(true);
            // Destroy is deferred to the end of the frame, so old rows still exist while the new
            // ones are added. Each new row is positioned explicitly instead of relying on child
            // order.
            foreach(Transform item in friendRequestPanel.transform)
            {
                Destroy(item.gameObject);
            }
            for (int i = 0; i < friendList.Count; i++)
            {
                RoleMailInfo info = friendList[i];
				GameObject m = ResourceManager.inst.InstantiatePrefab("gui/FriendRequestItem",friendRequestPanel.transform);
                // Rows stack downward 187 units apart; for example, the third request (i = 2) sits
                // at y = -374.
                m.transform.localPosition = new Vector3(0,-i * 187);
                UILabel name = m.transform.Find("txt_name").gameObject.GetComponent<UILabel>();
                name.text = info.senderName;
                // An empty sender icon leaves the prefab's default head sprite in place.
                if (info.senderIcon != string.Empty)
                {
                    m.transform.Find("headIcon").GetComponent<UISprite>().spriteName = info.senderIcon;
                }
                GameObject btn_agree = m.transform.Find("btn_agree").gameObject;
                GameObject btn_ignore = m.transform.Find("btn_ignore").gameObject;
                GameObject operate = m.transform.Find("operate").gameObject;
                btn_agree.SetActive(false);
                btn_ignore.SetActive(false);
                Transform txt_agree = m.transform.Find("operate");
                Transform txt_ignore = m.transform.Find("Ignore");
                // In this prefab the agree label is the child named operate and the ignore label
                // is Ignore. Either may be absent, which SetMailItemButtonStatus tolerates.
                SetMailItemButtonStatus(btn_agree, btn_ignore, txt_agree, txt_ignore, info);
            }
        }
    }

    /// <summary>
    /// Rebuilds the gift rows from category 2 mails, with one prefab for type 20 and another for
    /// type 21. A gift mail of any other type gets no row, but its index still advances i and
    /// leaves a 187-unit gap.
    /// </summary>
    private void UpdateGiftPanel()
    {
        giftList = GetListByType(2);
        hasGiftPanel.SetActive(false);
        noGiftPanel.SetActive(false);
        if (giftList.Count == 0)
        {
            noGiftPanel.SetActive(true);
        }
        else
        {
            hasGiftPanel.SetActive(true);
            foreach (Transform item in hasGiftPanel.transform)
            {
                Destroy(item.gameObject);
            }
            for (int i = 0; i < giftList.Count; i++)
            {
                RoleMailInfo info = giftList[i];
				// Type 20 rows reuse the shared agree/ignore status logic.
				if(info.type == 20){
					GameObject m = ResourceManager.inst.InstantiatePrefab("gui/GiftItemSend",hasGiftPanel.transform);
                    m.transform.localPosition = new Vector3(0, -i * 187);
                    UILabel name = m.transform.Find("txt_name").gameObject.GetComponent<UILabel>();
                    name.text = info.senderName;
                    if (info.senderIcon != string.Empty)
                    {
                        m.transform.Find("headIcon").GetComponent<UISprite>().spriteName = info.senderIcon;
                    }
                    GameObject btn_agree = m.transform.Find("btn_agree").gameObject;
                    GameObject btn_ignore = m.transform.Find("btn_ignore").gameObject;
                    Transform txt_agree = m.transform.Find("operate");
                    Transform txt_ignore = m.transform.Find("Ignore");
                    SetMailItemButtonStatus(btn_agree, btn_ignore, txt_agree, txt_ignore, info);
				}else if(info.type == 21){
					GameObject m = ResourceManager.inst.InstantiatePrefab("gui/GiftItemRecieve",hasGiftPanel.transform);
                    m.transform.localPosition = new Vector3(0, -i * 187);
                    UILabel name = m.transform.Find("txt_name").gameObject.GetComponent<UILabel>();
                    UILabel txt_msg = m.transform.Find("txt_msg").gameObject.GetComponent<UILabel>();
                    txt_msg.text = "好友送您一个初级/中级/高级体力瓶。";
                    name.text = info.senderName;
                    if (info.senderIcon != string.Empty)
                    {
                        m.transform.Find("headIcon").GetComponent<UISprite>().spriteName = info.senderIcon;
                    }
                    GameObject btn_agree = m.transform.Find("btn_agree").gameObject;
                    GameObject btn_rebate = m.transform.Find("btn_rebate").gameObject;
                    GameObject btn_tomorrow = m.transform.Find("btn_tomorrow").gameObject;
                    GameObject operateLabel = m.transform.Find("operate").gameObject;
                    // All four controls start hidden, so exactly one is shown for each status
                    // below.
                    btn_agree.SetActive(false);
                    btn_rebate.SetActive(false);
                    btn_tomorrow.SetActive(false);
                    operateLabel.SetActive(false);
					if(info.status == 1){
						operateLabel.SetActive(true);
						operateLabel.GetComponent<UILabel>().text = "已同意";
						
					}else if(info.status == 2){
						operateLabel.SetActive(true);
						operateLabel.GetComponent<UILabel>().text = "已忽略";
					}else if(info.status == 3){
						txt_msg.text = "回赠好友一个初级/中级/高级体力瓶。";
						btn_rebate.SetActive(true);
						// Reassigning onClick replaces any earlier handler. Because info is
						// declared inside the loop, each delegate keeps its own mail.
						UIEventListener.Get(btn_rebate).onClick = delegate(GameObject button){
							MainController.instObj.StartUploadData(StringTable.inst.getString(20));
							operate = 5;
							MailModel.OperateMail(5,info);
						};
					}else {
						// At 10 or more in FriendManager's received-energy count, the tomorrow
						// button replaces agree. The agree handler below is still attached, but
						// its button stays hidden.
						if(FriendManager.GetFriendGetEnergyCount() >= 10){
							btn_tomorrow.SetActive(true);
						}else{
							btn_agree.SetActive(true);
						}
						
						UIEventListener.Get(btn_agree).onClick = delegate(GameObject button) {
							MainController.instObj.StartUploadData(StringTable.inst.getString(20));
                            operate = 3;
                            MailModel.OperateMail(3,info);
                        };
					}
                    
                }
            }
        }
    }

    /// <summary>
    /// Same rebuild as the friend tab, for category 3 mails, using the HelpItem prefab and the
    /// shared status logic.
    /// </summary>
    private void UpdateHelpPanel()
    {
        helpList = GetListByType(3);
        hasHelpPanel.SetActive(false);
        noHelpPanel.SetActive(false);
        if (helpList.Count == 0)
        {
            noHelpPanel.SetActive(true);
        }
        else
        {
            hasHelpPanel.SetActive(true);
            foreach (Transform item in hasHelpPanel.transform)
            {
                Destroy(item.gameObject);
            }
            for (int i = 0; i < helpList.Count; i++)
            {
                RoleMailInfo info = helpList[i];
				GameObject m = ResourceManager.inst.InstantiatePrefab("gui/HelpItem",hasHelpPanel.transform);
                m.transform.localPosition = new Vector3(0, -i * 187);
                UILabel name = m.transform.Find("txt_name").gameObject.GetComponent<UILabel>();
                name.text = info.senderName;
                if (info.senderIcon != string.Empty)
                {
                    m.transform.Find("headIcon").GetComponent<UISprite>().spriteName = info.senderIcon;
                }
                GameObject btn_agree = m.transform.Find("btn_agree").gameObject;
                GameObject btn_ignore = m.transform.Find("btn_ignore").gameObject;
                Transform txt_agree = m.transform.Find("operate");
                Transform txt_ignore = m.transform.Find("Ignore");
                SetMailItemButtonStatus(btn_agree, btn_ignore, txt_agree, txt_ignore, info);
            }
        }
    }

    /// <summary>
    /// Sets a row's controls from info.status: 1 shows the agree label, 2 the ignore label, and any
    /// other status shows both buttons. If the needed label is null, status 1 or 2 also falls
    /// through to the buttons. The buttons send codes 3 and 4 for this single mail.
    /// </summary>
    private void SetMailItemButtonStatus(GameObject btn_agree, GameObject btn_ignore, Transform txt_agree,Transform txt_ignore, RoleMailInfo info)
    {
        btn_agree.SetActive(false);
        btn_ignore.SetActive(false);
        if (txt_agree != null)
        {
            txt_agree.gameObject.SetActive(false);
        }
        if (txt_ignore != null)
        {
            txt_ignore.gameObject.SetActive(false);
        }
        if (info.status == 1 && txt_agree != null)
        {
            txt_agree.gameObject.SetActive(true);
        }
        else if (info.status == 2 && txt_ignore != null)
        {
            txt_ignore.gameObject.SetActive(true);
        }else
        {
            btn_agree.SetActive(true);
            btn_ignore.SetActive(true);
            UIEventListener.Get(btn_agree).onClick = delegate(GameObject button) {
                // selectedIndex is read at click time. While the friend tab shows and the player
                // already has 50 friends, a click only shows notice 21 with 50 and sends nothing.
                if(selectedIndex == 0 && FriendManager.GetFriends().Count >= 50){
                    PopManager.showNotice(21,50);
                }
                else {
                    MainController.instObj.StartUploadData(StringTable.inst.getString(20));
                    operate = 3;
                    MailModel.OperateMail(3, info);
                }
            };
            UIEventListener.Get(btn_ignore).onClick = delegate(GameObject button) {
                MainController.instObj.StartUploadData(StringTable.inst.getString(20));
                operate = 4;
                MailModel.OperateMail(4, info);
            };
        }
    }

	/// <summary>
	/// Runs after MailModel has already removed the handled mails from its own list.
	/// CompleteUploadData pairs with the StartUploadData call made by every button that sends an
	/// operation. Each result's status is then copied into the local list, and for codes 3 and 5
	/// the gift bookkeeping runs. Only the last result passes isShowPop = true, so a bulk agree
	/// over three gifts shows a single notice. UpdatePanel then redraws the current tab in place
	/// without changing tabs.
	/// </summary>
	private void OnMailOperateReciever(EventBase e){
		MainController.instObj.CompleteUploadData();
		CMD_RES_106.CMD_RES_106 rsp = (CMD_RES_106.CMD_RES_106)e.eventValue;
		for(int i = 0;i < rsp.mailReulst.Count;i++){
			SetMailStatus(rsp.mailReulst[i]);
			if(rsp.operate == 3 || rsp.operate == 5)
				OperateMail(rsp.mailReulst[i].id,i == rsp.mailReulst.Count - 1?true:false,rsp.operate);
		}
		UpdatePanel();
		
	}

    /// <summary>
    /// Applies the friend-side effects of an agreed or rebated gift. Only types 20 and 21 whose
    /// sender is found by FriendManager count, and the changed Friend is saved through
    /// SqliteManager. Type 20, or code 5 on either type, increments sendGift. Otherwise type 21
    /// increments getGift and calls ItemManager.addItem with the sender id.
    /// </summary>
    private void OperateMail(long mailID, bool isShowPop, int operate)
    {
        RoleMailInfo mailInfo = GetMailInfoByID(mailID);
        if (mailInfo != null)
        {
			if(mailInfo.type == 20 || mailInfo.type == 21){
				Friend f = FriendManager.GetFriendByID(mailInfo.senderId);
				if(f != null)
				{
                    int leftEnergyCnt = 0;
                    if (mailInfo.type == 20 || operate == 5)
                    {
                        f.sendGift++;
                        if (isShowPop)
                        {
                            // The remaining count is 10 minus the sent-energy count, clamped at 0:
                            // 7 sent gives 3, and 12 sent gives 0.
                            leftEnergyCnt = 10 - FriendManager.GetFriendSendEnergyCount();
                            leftEnergyCnt = leftEnergyCnt > 0 ? leftEnergyCnt : 0;
                            PopManager.showNotice(10, leftEnergyCnt);
                        }
                    }
                    else if (mailInfo.type == 21)
                    {
                        f.getGift++;
                        if (isShowPop)
                        {
                            leftEnergyCnt = 10 - FriendManager.GetFriendGetEnergyCount();
                            leftEnergyCnt = leftEnergyCnt > 0 ? leftEnergyCnt : 0;
                            PopManager.showNotice(11, leftEnergyCnt);
                        }
                        ItemManager.addItem(31,1,3,(ulong)mailInfo.senderId);
                    }
                    SqliteManager.Instance.UpdateFriendData(f);
				}
			}
        }
    }


    /// <summary>
    /// Returns the tab of the last mail in list whose category is 1, 2 or 3. Other categories leave
    /// the choice unchanged, and an empty list gives 0. For types 11, 21 and 35 in that order, 35 /
    /// 10 = 3 gives tab 2.
    /// </summary>
    private int GetSelectIndex()
    {
        int selectIndex = 0;
        for (int i = 0; i < list.Count; i++)
        {
            RoleMailInfo info = list[i];
            if (info.type / 10 == 1)
            {
                selectIndex = 0;
            }
            else if (info.type / 10 == 2)
            {
                selectIndex = 1;
            }
            else if (info.type / 10 == 3)
            {
                selectIndex = 2;
            }
        }
        return selectIndex;
    }

    /// <summary>
    /// Linear search with no early exit, so with duplicate ids the last match wins; returns null
    /// when none matches.
    /// </summary>
    private RoleMailInfo GetMailInfoByID(long mailID)
    {
        RoleMailInfo result = null;
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].id == mailID)
            {
                result = list[i];
            }
        }
        return result;
    }

    /// <summary>
    /// The category is type / 10 with integer division, so types 20 and 21 both belong to category
    /// 2. Returns a new list in the order of list.
    /// </summary>
    private List<RoleMailInfo> GetListByType(int type)
    {
        List<RoleMailInfo> result = new List<RoleMailInfo>();
        for (int i = 0; i < list.Count; i++)
        {
            RoleMailInfo info = list[i];
            if (info.type / 10 == type)
            {
                result.Add(info);
            }
        }
        return result;
    }

    /// <summary>
    /// Counts mails of the category with status 0 or 3 as unread. Statuses 1 and 2, which show the
    /// agreed and ignored labels, are not counted.
    /// </summary>
    private int GetUnreadCntByType(int type)
    {
        int unreadCnt = 0;
        for (int i = 0; i < list.Count; i++)
        {
            RoleMailInfo info = list[i];
            if (info.type / 10 == type)
            {
				if(info.status == 0 || info.status == 3){
					unreadCnt++;
				}
            }
        }
        return unreadCnt;
    }

	/// <summary>
	/// Updates the first mail with the result's id, then stops; a result id not in the list is
	/// ignored.
	/// </summary>
	private void SetMailStatus(RoleMailResult _result){
		for (int i = 0; i < list.Count; i++)
        {
            RoleMailInfo info = list[i];
			if(info.id == _result.id){
				info.status = _result.status;
				break;
			}
		}
	}
    void OnDestroy()
    {
        EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, new EventDispatcher.EventCallback(OnConnectError));
        EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_LIST, new EventDispatcher.EventCallback(OnMailListReciever));
        EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_OPERATE, new EventDispatcher.EventCallback(OnMailOperateReciever));
    }

    /// <summary>
    /// Destroys the parent object, not just this component's object, so the whole panel goes at the
    /// end of the frame. The listener removals below run right away, before that destruction.
    /// </summary>
    public void closeFun()
    {
        DestroyObject(transform.parent.gameObject);
        EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED, new EventDispatcher.EventCallback(OnConnectError));
        EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_LIST, new EventDispatcher.EventCallback(OnMailListReciever));
		EventDispatcher.Instance().removeEventListener(ModuleEvent.MAIL_OPERATE, new EventDispatcher.EventCallback(OnMailOperateReciever));
    }
}
