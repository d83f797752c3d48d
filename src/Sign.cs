/*
 * Drives the 30-day check-in panel. On enable it asks the server for sign info, draws the panel
 * from the sign values cached in UserModel, and places the head marker above the current day's
 * card. Sign and makeup taps send operate 1 or 2 through SignModel. The SING_INFO_BACK reply then
 * grants that day's SignConfig rewards, writes the new sign state to SQLite, plays the card and
 * coin animations and moves the head. Each card's SignNode shows its state, and tapping a card
 * shows its rewards in a tip; RewardData holds one reward as type and amount.
 */
using UnityEngine;
using Assets.Scripts.com.tortaren.app.guide;
using System.Collections.Generic;

public class RewardData
{
	public int type;
	public int num;
	public RewardData(int _type,int _num){
		type = _type;
		num = _num;
	}
}

public class Sign : MonoBehaviour {
	private int status = 0;
	private int remain_cnt = 0;
	private int sign_cnt = 0;
	private int remain_day = 0;
	private int index = 1;//index 1——30
	
	public GameObject bg;
	public GameObject mask;
	public GameObject head;
	public GameObject headMovie;
	public GameObject goldMovie;
	public Animator goldAnimator;
	public GameObject tips;
	public GameObject bg_tips;
	public GameObject tipsPanel;
	public GameObject tipsArrow;
	public GameObject txt_tipTitle;
	public GameObject items;
	public GameObject txt_remainDay;
	public GameObject txt_buqian;
	public GameObject btn_close;
	public GameObject btn_sign;
	public GameObject btn_buqian;
	public GameObject btn_ok;
	

	// Use this for initialization
	void Start () {
		goldAnimator = goldMovie.GetComponent<Animator>();
		UIEventListener.Get(btn_close).onClick = onCloseClick;
		UIEventListener.Get(btn_sign).onClick = onSignClick;
		UIEventListener.Get(btn_buqian).onClick = onSignClick;
		UIEventListener.Get(btn_ok).onClick = onOkClick;
		UIEventListener.Get(gameObject).onClick = OnPanelClick;

		// At level 8 after a first win with a live connection, a guide step is shown. First the
		// three buttons get their own panels with high sorting order and depth, so they render on
		// top.
		if((int)UserModel.level==8){
			if(GameController.isFirstWin&&ClientSocket.inst.Connected){
				UIPanel panel = btn_sign.gameObject.AddComponent<UIPanel>();
				panel.sortingOrder = 31;
				panel.depth = 100;
				UIPanel panel1 = btn_ok.gameObject.AddComponent<UIPanel>();
				panel1.sortingOrder = 31;
				panel1.depth = 100;
				UIPanel panel2 = btn_buqian.gameObject.AddComponent<UIPanel>();
				panel2.sortingOrder = 31;
				panel2.depth = 100;
				Vector3 pos = new Vector3(btn_ok.transform.localPosition.x,btn_ok.transform.localPosition.y-149,0);
				GuideController.ShowOtherGuideStep(8,2,pos,276,118);
			}
		}
		head.transform.Find ("headIcon").GetComponent<UISprite> ().spriteName = UserModel.head;
		UpdateCloseButton();
	}
	
	void updateSignData(){
		status = (int)UserModel.signStatus;
		index = (int)UserModel.signIndex;
		remain_cnt = (int)UserModel.signRemainCnt;
		sign_cnt = (int)UserModel.signCnt;
		remain_day = (int)UserModel.signRemainDay;
	}
	
	void OnEnable(){
		EventDispatcher.Instance().addEventListener(ModuleEvent.NETDISCONNECTED,OnConnectError);
		EventDispatcher.Instance().addEventListener(ModuleEvent.SING_INFO_BACK,GetInfoReciever);
		
		btn_sign.SetActive(true);
		btn_buqian.SetActive(false);
		btn_ok.SetActive(false);
		goldMovie.SetActive(false);
		// Tips start hidden; the card tap handler toggles them by testing for alpha exactly 1.
		tips.GetComponent<UIPanel>().alpha = 0;
		txt_remainDay.GetComponent<UILabel>().text = string.Empty;
		headMovie.GetComponent<UIPlayAnimation>().StopAllCoroutines();
		
		RequestSignInfo();
	}

	void OnDisable(){
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED,OnConnectError);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK,GetInfoReciever);
	}

	void OnDestroy() {	
		EventDispatcher.Instance().removeEventListener(ModuleEvent.NETDISCONNECTED,OnConnectError);
		EventDispatcher.Instance().removeEventListener(ModuleEvent.SING_INFO_BACK,GetInfoReciever);

		if((int)UserModel.level==8){
			if(GameController.isFirstWin&&ClientSocket.inst.Connected){
				EventDispatcher.Instance().DispatchEvent(ModuleEvent.CLOSE_SHOW_HAND,null);
				MainController.instObj.StartClick((int)UserModel.level);
			}
		}
	}

	void RequestSignInfo(){
		SignModel.Operate(0);
		updateSignData();
		UpdateSignPanel();
		// Cards are named signitem_0 to signitem_29, so day index 5 uses signitem_4. The head sits
		// 35 units above the card's panel position, taken as the card's offset plus its parent's.
		GameObject card = GameObject.Find("signitem_"+(index-1)).gameObject;
		Vector3 originalPos = new Vector3(card.transform.localPosition.x+card.transform.parent.localPosition.x,
						                  card.transform.localPosition.y+card.transform.parent.localPosition.y,0);
		head.transform.localPosition = new Vector3(originalPos.x,originalPos.y + 35,0);
	}

	void GetInfoReciever(EventBase e){
		CMD_RES_103.CMD_RES_103 result = (CMD_RES_103.CMD_RES_103)e.eventValue;
		// Query replies (operate 0) are ignored here; only claim replies, operate 1 or 2, grant
		// rewards.
		if(result.operate != 0){
			Console.print("签到操作返回成功！");
			GetRewardBackHandler(result);
		}
		
	}
	
	void GetRewardBackHandler(CMD_RES_103.CMD_RES_103 data){
		bool isChange = false;
		status = data.status;
		// A changed index means a day was claimed; its card, signitem_(index-1), takes the stamp.
		if(index != data.index){
			isChange = true;
		}else{
			isChange = false;
		}
		index = data.index;
		remain_cnt = data.remainMakeupCount;
		sign_cnt = data.makeupCount;

		// A makeup claim (operate 2) costs 5 rmb, the same amount onSignClick checks before
		// sending.
		if(data.operate == 2){
			SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb-5,(int)UserStarProp.SIGN,string.Empty);
		}

		btn_close.SetActive(true);
		// Rewards come from the new index, the day just claimed. Types 21, 22 and 23 go to money,
		// rmb and energy; any other type is added as an item, with the day index passed along.
		List<RewardData> list = SignConfig.getData(index);
		for(int j=0;j<list.Count;j++)
		{
			RewardData reward = list[j];
			if(reward.type == 21)
			{
				//获得金币
				SqliteManager.Instance.UpdateUserMoney((int)UserModel.money+reward.num,(int)UserStarProp.SIGN_MONEY);
			}
			else if(reward.type == 23)
			{
				//获得体力
				SqliteManager.Instance.UpdateUserEnergy((int)UserModel.energy+reward.num,(int)UserStarProp.ADD_ENERGY);
			}
			else if(reward.type == 22)
			{
				//钻石
				SqliteManager.Instance.UpdateUserRmb((int)UserModel.rmb+reward.num,(int)UserStarProp.SIGN_RMB,string.Empty);
			}
			else
			{
				ItemManager.addItem(reward.type,reward.num,(int)ItemDefine.ItemSource.IS_SIGN,(ulong)index);
			}
		}
		
		SqliteManager.Instance.UpdateUserSignStatus(status);
		SqliteManager.Instance.UpdateUserSignIndex(index);
		SqliteManager.Instance.UpdateUserSignRemainCnt(remain_cnt);
		SqliteManager.Instance.UpdateUserSignCnt(sign_cnt);
		// remain_day is not taken from the reply, so the value read in updateSignData is written
		// back unchanged.
		SqliteManager.Instance.UpdateUserSignRemainDay(remain_day);
		
		// Turning the coin animation off and on again restarts it for each claim.
		goldMovie.SetActive(false);
		goldMovie.SetActive(true);
		Console.print("get reward state:"+status+" index:"+index+" remain cnt:"+remain_cnt);
		UpdateSignPanel();
		GameObject card = GameObject.Find("signitem_"+(index-1)).gameObject;
		GameObject card1;

		if(isChange){
			card1 = GameObject.Find("signitem_"+(index-1)).gameObject;
		}else{
			card1 = card;
		}

		// A day with one reward plays sign1; a day with several rewards, a box day, plays sign3.
		if(list.Count == 1){
			card1.GetComponent<Animator>().Play("sign1");
		}else{
			card1.GetComponent<Animator>().Play("sign3");
		}

		Vector3 originalPos = new Vector3(card.transform.localPosition.x+card.transform.parent.localPosition.x,
		                                  card.transform.localPosition.y+card.transform.parent.localPosition.y,0);
		// The head only moves, over 0.8 seconds with headMovie's animation, when it isn't already
		// 35 units above the claimed day's card.
		if(head.transform.localPosition.x != originalPos.x||
		   head.transform.localPosition.y != originalPos.y + 35){
			headMovie.GetComponent<UIPlayAnimation>().Play(true);
			TweenPosition.Begin(head,0.8f,new Vector3(originalPos.x,originalPos.y + 35,0));
		}
	}

	void UpdateCloseButton()
	{
		// A SignParam with isAuto set hides the close button; with no SignParam the button is
		// shown.
		SignParam signParam=(SignParam)GetComponent<AppParams>().param;
		if(signParam!=null)
		{
			btn_close.SetActive(!signParam.isAuto);
		}
		else {
			btn_close.SetActive(true);		
		}
	}

	void OnPanelClick(GameObject button){
		TweenAlpha.Begin(tips,0.3f,0);
		GuideController.HideGuide(true);
	}
	
	void onSignClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button",true);
		TweenAlpha.Begin(tips,0.3f,0);
		Console.print("sign btn click:"+button.name);
		// Both buttons share this handler and are told apart by GameObject name, so renaming
		// btn_sign would send every tap as a makeup claim.
		if(button.name == "btn_sign"){
			UM.Event("sign_check");
			SignModel.Operate(1);
		}else{
			// Makeup needs at least 5 rmb; with 4, the tip is shown and nothing is sent.
			if((int)UserModel.rmb - 5 < 0){
				PopManager.showtipsbig(gameObject.transform,4);
				return;
			}
			UM.Event("sign_recheck");
			SignModel.Operate(2);
		}
		GuideController.HideGuide(true);
		// Marks the sign-in guide (scene 8) as done once any check-in is sent.
		GuideController.skipArr[8] = true;
	}
	
	void OnConnectError(EventBase evt){
		Console.print("网络连接异常，签到操作失败");
		PopManager.showNotice(12);
	}

	void onOkClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button",true);
		Console.print("ok btn click:"+button.name);
		this.transform.gameObject.SetActive(false);
		GuideController.HideGuide(true);
		DestroyObject(this.gameObject);
	}
	
	void onCloseClick(GameObject button){
		MusicManager.instObj.PlaySound("sound/button",true);
		GuideController.HideGuide(true);
		DestroyObject(this.gameObject);
	}

	void UpdateSignPanel(){
		btn_sign.SetActive(false);
		btn_buqian.SetActive(false);
		btn_ok.SetActive(false);
		txt_buqian.SetActive(false);
		// Status 2 means today's reward is claimed. Makeup is offered while remain_cnt is above 0,
		// otherwise only the ok button; any other status offers sign-in.
		if(status == 2){
			if(remain_cnt <= 0){
				btn_ok.SetActive(true);
			}else{
				btn_buqian.SetActive(true);
				txt_buqian.SetActive(true);
				txt_buqian.GetComponent<UILabel>().text = "还可补签"+remain_cnt+"次";
			}
		}else{
			btn_sign.SetActive(true);
		}
		
		txt_remainDay.GetComponent<UILabel>().text = remain_day+string.Empty;
		
		UpdateSignNode();

	}
	

	void UpdateSignNode(){
		// Day i+1 counts as signed when it lies before the current index, or is the current day
		// with status 2. For example, index 5 with status 2 marks cards 0 to 4; any other status
		// marks cards 0 to 3.
		for (var i = 0; i < 30; i++) {
			
			SignNode node;
			var card = GameObject.Find("signitem_"+i).gameObject;
			node = (SignNode) card.GetComponent("SignNode");
			UIEventListener.Get(card).onClick = null;
			
			List<RewardData> list = SignConfig.getData(i+1);
			// Days with one reward use states 1 and 0, days with several use the box states 3 and
			// 2, and days with no config show as unsigned.
			if(list != null){
				if( i < index - 1||(i ==  index -1 && status == 2)){
					if(list.Count == 1){
						node.SetSignStatus(1);
					}else{
						node.SetSignStatus(3);// opened box
					}			
				}else{
					if(list.Count == 1){
						node.SetSignStatus(0);
					}else{
						node.SetSignStatus(2);// box
					}
				}
			}else{
				node.SetSignStatus(0);
			}
			NodeClickFun(card,i);
		}
	}
	
	void NodeClickFun(GameObject item,int i){
		// The delegate captures i, so each card shows its own day.
		UIEventListener.Get(item).onClick =
			delegate(GameObject button) {
			if(tips.GetComponent<UIPanel>().alpha == 1){
				TweenAlpha.Begin(tips,0.3f,0);
			}else{
				if(i+1 < index||(i+1 ==  index && status == 2)){
					txt_tipTitle.GetComponent<UILabel>().text = "已签到";						
				}else if(i+1 == index && status != 2){
					txt_tipTitle.GetComponent<UILabel>().text = "今天签到可获得：";
				}else{
					// The days still to sign include today when today isn't claimed. With index 5,
					// tapping day 8 gives 3 when status is 2, and 4 otherwise.
					if(status == 2){
						txt_tipTitle.GetComponent<UILabel>().text = "再签到"+(i+1-index)+"天可获得：";
					}else{
						txt_tipTitle.GetComponent<UILabel>().text = "再签到"+(i+1-index+1)+"天可获得：";	
					}
				}
				
				//add cards
				foreach (Transform card in tipsPanel.transform) {
					Destroy(card.gameObject);
				}
				List<RewardData> list = SignConfig.getData(i+1);
				for(int j=0;j<list.Count;j++){
					GameObject card = ResourceManager.inst.InstantiatePrefab("gui/RewardItem",tipsPanel.transform);
					card.transform.localPosition = new Vector3(0,-j*55);
					RewardData reward = list[j];
					GameObject card_icon = card.transform.Find("icon").gameObject;
					card_icon.GetComponent<UISprite>().spriteName = ItemDataManager.getData(reward.type).png;
					GameObject card_num = card.transform.Find("txt_num").gameObject;
					card_num.GetComponent<UILabel>().text = "x"+reward.num;
				}
				// Height is 80, plus 55 per reward, plus 15, so 2 rewards give 205; the tip and
				// arrow are placed using height/2.
				int height = 80+list.Count*55+15;
				bg_tips.GetComponent<UISprite>().height = height;
				
				Vector3 originalPos = new Vector3(button.transform.localPosition.x+button.transform.parent.localPosition.x,
				                                  button.transform.localPosition.y+button.transform.parent.localPosition.y,0);
				
				// Cards with negative x get the tip on their right with the arrow flipped; others
				// get it on their left, offset by the tip's width.
				if(originalPos.x < 0){
					tipsArrow.transform.localPosition = new Vector3(3,-height/2,0);
					tipsArrow.transform.localScale = new Vector3(-1,1,1);
					tips.transform.localPosition = new Vector3(originalPos.x+34,originalPos.y+height/2,0);
				}else{
					tipsArrow.transform.localPosition = new Vector3(237,-height/2,0);
					tipsArrow.transform.localScale = new Vector3(1,1,1);
					tips.transform.localPosition = new Vector3(originalPos.x-bg_tips.GetComponent<UISprite>().width-34,originalPos.y+height/2,0);	
				}
				
				// Starting at 0.5, the fade ends at exactly 1, the value the toggle above tests.
				tips.GetComponent<UIPanel>().alpha = 0.5f;
				TweenAlpha.Begin(tips,0.3f,1);
			}
		};
	}
	
}
