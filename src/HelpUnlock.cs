/*
 * Shows a popup of friends from FriendManager.GetNotHelpFriends as head cards the player can
 * toggle, then sends a help request for the chosen friends or for all of them. Selection lives in
 * mSelectHead, indexed like friends, and requestFriends records who went into the latest request.
 * Start registers the NEED_HELP_BACK listener before calling HelpModel.init. The reply handler
 * flags those friends as asked, saves each one and closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class HelpUnlock : MonoBehaviour {

	public GameObject btn_close;
	public GameObject btn_send;
	public GameObject btn_sendAll;
	public GameObject headContainer;

	private const int ITEM_NUM = 12;
	private List<Friend> friends;
	public bool[] mSelectHead;
	private List<Friend> requestFriends = new List<Friend>();

	void Start () {
		UIEventListener.Get(btn_close).onClick = OnCloseClick;
		UIEventListener.Get(btn_send).onClick = OnSendClick;
		UIEventListener.Get(btn_sendAll).onClick = OnSendAllClick;
		EventDispatcher.Instance().addEventListener(ModuleEvent.NEED_HELP_BACK, OnNeedHelpReciever);
		HelpModel.init();
		ShowFriends();
	}

	void ShowFriends(){
		friends = FriendManager.GetNotHelpFriends();
		// One flag per listed friend, in the same order as friends; all start false.
		mSelectHead = new bool[friends.Count];
		for(int i=0;i<friends.Count;i++){
			GameObject card = ResourceManager.inst.InstantiatePrefab("gui/HelpHead",headContainer.transform);
			// OnHeadClick parses the index back out of this name, so card names must keep the
			// head_i form.
			card.name = "head_"+i;
			card.transform.parent = headContainer.transform;
			card.transform.Find("selected").gameObject.SetActive(false);
			card.transform.Find("headIcon").GetComponent<UISprite>().spriteName = friends[i].roleResource;
			card.transform.Find("txt_name").GetComponent<UILabel>().text = friends[i].roleName;
			UIEventListener.Get(card).onClick = OnHeadClick;
		}
	}

	void OnHeadClick(GameObject btn){
		string[] nameParts = btn.name.Split('_');
		int index = int.Parse(nameParts[1]);
		// The visible "selected" marker decides the toggle, and the flag is set to match it.
		if(btn.transform.Find("selected").gameObject.activeSelf){
			btn.transform.Find("selected").gameObject.SetActive(false);
			mSelectHead[index] = false;
		}else{
			btn.transform.Find("selected").gameObject.SetActive(true);
			mSelectHead[index] = true;
		}
	}

	void OnSendClick(GameObject btn){
		if(!ClientSocket.inst.Connected){
			PopManager.showNotice(9);				
			return ;
		}

		// Rebuilt on every send so that the reply only flags friends from this request.
		requestFriends = new List<Friend>();
		CMD_REQ_120.CMD_REQ_120 needHelp = new CMD_REQ_120.CMD_REQ_120();
		// The scene sent is the world after the opened one, so OpenWorldID 2 sends 3.
		needHelp.sceneId = (int)UserModel.OpenWorldID + 1;
		for(int i=0;i<mSelectHead.Length;i++){
			if(mSelectHead[i]){
				needHelp.friendId.Add((int)friends[i].roleID);
				requestFriends.Add(friends[i]);
			}
		}
		// With nothing selected nothing is sent, and only a prompt is shown.
		if(requestFriends.Count > 0){
			MainController.instObj.StartUploadData("正在发送请求...");
			ClientSocket.inst.Send(Assets.Scripts.cmd.CommandID.NEED_HELP, needHelp);
		}else{
			MainController.instObj.StartUploadData("请选择求助的好友");
		}

	}
	void OnSendAllClick(GameObject btn){
		if(!ClientSocket.inst.Connected){
			PopManager.showNotice(9);				
			return ;
		}

		requestFriends = new List<Friend>();
		CMD_REQ_120.CMD_REQ_120 needHelp = new CMD_REQ_120.CMD_REQ_120();
		needHelp.sceneId = (int)UserModel.OpenWorldID + 1;
		for(int i=0;i<friends.Count;i++){
			needHelp.friendId.Add((int)friends[i].roleID);
			requestFriends.Add(friends[i]);
		}
		MainController.instObj.StartUploadData("正在发送请求...");
		HelpModel.NeedHelp(needHelp);
	}

	void OnNeedHelpReciever(EventBase e)
	{
		foreach(Friend friend in requestFriends){
			friend.requestHelp = 1;
			SqliteManager.Instance.UpdateFriendData(friend);
		}
		MainController.instObj.CompleteUploadData();
		PopManager.showNotice(19);
		Destroy(this.gameObject);
	}

	void OnCloseClick(GameObject btn){
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Unregisters the listener so a later reply no longer reaches this destroyed popup.
	/// </summary>
	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NEED_HELP_BACK, OnNeedHelpReciever);
	}

	// Update is called once per frame
	void Update () {
	
	}
}
