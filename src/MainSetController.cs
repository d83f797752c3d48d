/*
 * Drives the settings panel. It mirrors sound, music, player ID, nickname and head from
 * MusicManager and UserModel, lets the player rename and pick a new head, and opens the about
 * panel or an Android screen. A rename is validated in OnInputSubmit and then written through
 * SqliteManager, and a head pick is written the same way. headIcon is refreshed only by the
 * PLAYER_CHANGE listener, which is added in Start and removed in OnDestroy.
 */
using UnityEngine;
public class MainSetController : MonoBehaviour
{		
	public GameObject mask;
	public GameObject headIcon;
	public GameObject roleName;
	public GameObject roleID;
	public GameObject soundButton;
	public GameObject musicButton;
	public GameObject changeHead;
	public GameObject musicTip;
	public GameObject headPanel;
	public GameObject headMask;
	public GameObject nameMask;
	public GameObject[] selectHeads;
	
	// Use this for initialization
	void Start () 
	{
		musicTip.GetComponent<UITweener>().enabled = false;
		soundButton.GetComponent<UIToggle>().value = MusicManager.instObj.isOpenSound;
		musicButton.GetComponent<UIToggle>().value = MusicManager.instObj.isOpenMusic;
        roleID.GetComponent<UILabel>().text = UserModel.myId + string.Empty;
		roleName.GetComponent<UIInput>().value = UserModel.nickName;
		UIEventListener.Get(mask).onClick = OnInputSubmit;
		UIEventListener.Get(headMask).onClick = OnHeadMask;
		UIEventListener.Get(roleName).onClick = OnInputClick;
		UIEventListener.Get(nameMask).onClick = OnNameMask;
		// Slot 0 shows the current head, and the other slots get head01, head02 and so on,
		// skipping the current one. With head02 current and four slots, they read head02, head01,
		// head03, head04.
		int headNum = 1;
		for(int i = 0; i < selectHeads.Length; i++)
		{
			if(i == 0)
			{
				selectHeads[i].GetComponent<UISprite>().spriteName = UserModel.head;
			}else{
				if("head0"+headNum == UserModel.head)
				{
					headNum++;
				}
				selectHeads[i].GetComponent<UISprite>().spriteName = "head0"+headNum;
				headNum++;
			}
			// The handler reads the sprite name at click time, so relabelling in OnChangeHead
			// keeps each slot's choice correct without registering handlers again; picking the
			// current head only closes the panel.
			UIEventListener.Get(selectHeads[i]).onClick = delegate(GameObject head) 
			{
				headPanel.SetActive(false);
				string headName = head.GetComponent<UISprite>().spriteName;
				if(headName != UserModel.head)
				{
                    SqliteManager.Instance.UpdateUserHead(headName);
				}
			};
		}
		headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
		EventDispatcher.Instance().addEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);
	}

	private void OnInputClick(GameObject input)
	{
		nameMask.SetActive(true);
	}

	private void OnNameMask(GameObject mask)
	{
		OnInputSubmit();
	}

	// Update is called once per frame
	void Update () 
	{
	}

	private void onPlayerChange(EventBase eb)
	{
		headIcon.GetComponent<UISprite>().spriteName = UserModel.head;
	}

	void OnDestroy()
	{
		EventDispatcher.Instance().removeEventListener(ModuleEvent.PLAYER_CHANGE, onPlayerChange);
	}
		
	///点击头像选择之外的遮罩事件
	public void OnHeadMask(GameObject mask)
	{
		if(headPanel.activeSelf)
		{
			headPanel.SetActive(false);
		}
	}
	
	public void OnInputSubmit(GameObject mask = null)
	{
		// When the name is unchanged, nothing is validated or saved and the mask is only hidden.
		if(UserModel.nickName != roleName.GetComponent<UIInput>().value)
		{
            int code = 0;
			string name = roleName.GetComponent<UIInput>().value;
			if(name == string.Empty)
            {
                code = 14;
			}
			else if(name.IndexOf(" ") != -1)
            {
                code = 16;
			}
			else if(XmlManager.GetDirtyWord(name))
            {
                code = 18;
			}
			else
			{
				// The checks run in order and the first failure wins: empty gives 14, a space
				// gives 16, a dirty word gives 18, and any character outside the CJK range that is
				// not a letter or digit gives 17. For example, ab_c fails on the underscore.
				for(int i = 0; i < name.Length; i++)
				{
					if(name[i] >= 0x4E00 && name[i] <= 0x9FBB) continue; //过滤不是汉字的符号  
					if(!char.IsLetter(name[i]) && !char.IsNumber(name[i]))
					{
                        code = 17;
						break;
					}
				}
			}
			if(code > 0)
			{
				// On failure the input stays selected and nameMask stays shown, so the player can
				// try again.
				PopManager.showNotice(code);
				roleName.GetComponent<UIInput>().isSelected = true;
				return;
			}
            SqliteManager.Instance.UpdateUserName(roleName.GetComponent<UIInput>().value);
		}
		nameMask.SetActive(false);
	}
	
	///关于
	public void OnAboutClick()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
		OpenPanelEvent evt = new OpenPanelEvent();
		evt.eventName = ModuleEvent.OPEN_PANEL;
		evt.path = "about";
		EventDispatcher.Instance().DispatchEvent(evt);
	}
	
	///关闭
	public void OnCloseClick()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
        Destroy(gameObject);
	}
	
	///添加好友
	public void OnAddFriendClick()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
		// Calls the Java method more on the current Android activity, then disposes both Java
		// wrappers.
		AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
		jo.Call("more");
		jo.Dispose();
		jc.Dispose();
	}
	
	///修改头像
	public void OnChangeHead()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
		headPanel.SetActive(true);
		int headNum = 1;
		for(int i = 0; i < selectHeads.Length; i++)
		{
			if(i == 0)
			{
				selectHeads[i].GetComponent<UISprite>().spriteName = UserModel.head;
			}else{
				if("head0"+headNum == UserModel.head)
				{
					headNum++;
				}
				selectHeads[i].GetComponent<UISprite>().spriteName = "head0"+headNum;
				headNum++;
			}
		}
	}
	
	///音效开启关闭
	public void OnSoundClick()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
		// The toggle's current value is stored as the new setting; notice 25 follows turning sound
		// on and 26 follows turning it off.
		MusicManager.instObj.isOpenSound = soundButton.GetComponent<UIToggle>().value;
		if(soundButton.GetComponent<UIToggle>().value)
        {
            PopManager.showNotice(25);
		}
		else
        {
            PopManager.showNotice(26);
		}
	}
	
	///音乐开启关闭
	public void OnMusicClick()
	{
		MusicManager.instObj.PlaySound("sound/button",true);
		MusicManager.instObj.isOpenMusic = musicButton.GetComponent<UIToggle>().value;
		if(musicButton.GetComponent<UIToggle>().value)
        {
            PopManager.showNotice(23);
		}
		else
        {
            PopManager.showNotice(24);
		}
	}
}
